// 广告旋转控件 AdRotator 的客户端脚本：控件写出的内联脚本以
// new Advertisement(文件, 链接, 展示权重, 种类, 宽, 高) 列出广告位的广告，再由
// randomAdvertisement 按展示权重随机选出一个显示在控件所在处。
function Advertisement(adMedia, navigateUrl, impressions, adType, width, height) {
    this.adMedia = adMedia;
    this.navigateUrl = navigateUrl;
    this.impressions = impressions;
    this.adType = adType;
    this.width = width;
    this.height = height;
}

// img 为带链接的图片，flash 为 Flash 影片，html 为广告文件的 HTML 原文；宽高为 0 时不写出。
function dispAdvertisement() {
    var size = (this.width > 0 ? ' width="' + this.width + '"' : '') + (this.height > 0 ? ' height="' + this.height + '"' : '');
    if (this.adType == "img")
        document.write('<a href="' + this.navigateUrl + '" target="_blank"><img src="' + this.adMedia + '"' + size + ' border="0" /></a>');
    else if (this.adType == "flash")
        document.write('<embed src="' + this.adMedia + '"' + size + ' type="application/x-shockwave-flash"></embed>');
    else
        document.write(this.adMedia);
}

// 按展示权重随机选出一个广告，显示并返回它。
function randomAdvertisement(ads) {
    var total = 0, i;
    for (i = 0; i < ads.length; i++) total += ads[i].impressions;
    var r = Math.random() * total;
    for (i = 0; i < ads.length - 1; i++) {
        r -= ads[i].impressions;
        if (r < 0) break;
    }
    ads[i].dispAdvertisement();
    return ads[i];
}

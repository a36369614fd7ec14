// AdRotator 在 OnPreRender 中注册的客户端脚本资源 ad_control_common.js。
[assembly: System.Web.UI.WebResource("ad_control_common.js", "text/javascript")]

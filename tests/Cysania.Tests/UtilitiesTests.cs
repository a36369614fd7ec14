/*
 * Checks that Serializer round-trips a list through bytes and XmlUtils round-trips an object
 * through XML, keeping Chinese text and numbers intact. It needs no site host and runs directly in
 * the test process.
 */
using System.Collections.Generic;
using Cysania.Utilities;
using Xunit;

public class UtilitiesTests
{
    public class Item { public string Name; public int Count; }

    [Fact]
    public void SerializerAndXmlUtilsRoundTrip()
    {
        List<string> list = new List<string> { "甲", "乙" };
        // Assert.Equal compares the lists element by element, so the restored list must hold the
        // same items in the same order.
        Assert.Equal(list, (List<string>)Serializer.ConvertToObject(Serializer.ConvertToBytes(list)));
        Item item = (Item)XmlUtils.Deserialize(XmlUtils.Serialize(new Item { Name = "名称", Count = 3 }), typeof(Item));
        Assert.Equal("名称", item.Name);
        Assert.Equal(3, item.Count);
    }
}

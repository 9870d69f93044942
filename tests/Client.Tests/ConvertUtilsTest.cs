namespace ClientTests;

using System;
using System.Collections;
using Xunit;

public class ConvertUtilsTest
{
    public class Item
    {
        public int a;
        public int[] b;
        public string c;
    }

    [Fact]
    public void LuaTextAndCsvConvertToTypedValues()
    {
        var ht = LuaParse2.ParseString("{a=1, b={2,3}, c='x\\ty'}") as Hashtable;
        Assert.Equal(1, ht["a"]);
        Assert.Equal(new ArrayList { 2, 3 }, ht["b"]);
        var item = ConvertUtils.ChangeType4Hashtable<Item>(ht);
        Assert.Equal(new[] { 2, 3 }, item.b);
        Assert.Equal("x\ty", item.c);

        Assert.Equal(new[] { 1, 2, 3 }, ConvertUtils.ChangeType4Csv("{1,2,3}", typeof(int[])));
        Assert.Equal(0, ConvertUtils.ToInt("1.5"));
    }

    [Fact]
    public void JsonDecodesWithIntNumbersAndFillsClasses()
    {
        var ht = MiniJSON.JsonDecode("{\"a\": 7, \"b\": [2.5, \"s\\u0041\", true, null], \"c\": {\"d\": -3}}") as Hashtable;
        Assert.Equal(7, (int)ht["a"]);
        Assert.Equal(new ArrayList { 2.5, "sA", true, null }, ht["b"]);
        Assert.Equal(-3, (int)((Hashtable)ht["c"])["d"]);
        Assert.Equal(21, ConvertUtils.ChangeType4Hashtable<Item>("{\"a\":21,\"c\":\"z\"}").a);

        Assert.Null(MiniJSON.JsonDecode("{\"a\":1"));
        Assert.Null(MiniJSON.JsonDecode("[1,]"));
        Assert.Null(MiniJSON.JsonDecode("{} x"));
    }

    [Fact]
    public void LuaParseRejectsBrokenText()
    {
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{1,2"));
        Assert.Contains(MyExpception.ErrorList, s => s.Contains("LuaParse2") && s.Contains("{1,2"));
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{a=1,2}"));
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{a=1,a=2}"));
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{a=1,\tb=2}"));
    }
}

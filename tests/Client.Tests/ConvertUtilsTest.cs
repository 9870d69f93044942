/*
 * Checks the conversion helpers. Lua-style table text and JSON become Hashtable and ArrayList
 * values, and those values fill classes field by field. CSV cell text becomes typed values, and
 * nested fields copy between classes whose numbers have different widths. Broken input is
 * rejected. One test switches the process culture to a comma-decimal one and puts the old culture
 * back in a finally block, so later tests on the thread are not affected.
 */
namespace ClientTests;

using System;
using System.Collections;
using System.Globalization;
using Xunit;

public class ConvertUtilsTest
{
    /// <summary>
    /// Target for ChangeType4Hashtable: its field names a, b and c are the keys the parsed tables
    /// carry.
    /// </summary>
    public class Item
    {
        public int a;
        public int[] b;
        public string c;
    }

    /// <summary>
    /// Inner and InnerLong differ only in int against long, so copying an Outer into an OuterLong
    /// checks that a nested int lands in a long.
    /// </summary>
    public class Inner { public int x; }
    public class InnerLong { public long x; }
    public class Outer { public Inner inner = new Inner(); }
    public class OuterLong { public InnerLong inner = new InnerLong(); }

    [Fact]
    public void LuaTextAndCsvConvertToTypedValues()
    {
        // The C# escape leaves a backslash-t in the Lua text, and the parser turns it into a real
        // tab, as the check on item.c shows.
        var ht = LuaParse2.ParseString("{a=1, b={2,3}, c='x\\ty'}") as Hashtable;
        Assert.Equal(1, ht["a"]);
        Assert.Equal(new ArrayList { 2, 3 }, ht["b"]);
        var item = ConvertUtils.ChangeType4Hashtable<Item>(ht);
        Assert.Equal(new[] { 2, 3 }, item.b);
        Assert.Equal("x\ty", item.c);

        Assert.Equal(new[] { 1, 2, 3 }, ConvertUtils.ChangeType4Csv("{1,2,3}", typeof(int[])));
        // A fractional string is not rounded or truncated by ToInt: it gives 0.
        Assert.Equal(0, ConvertUtils.ToInt("1.5"));
    }

    [Fact]
    public void NumbersReadTheSameInACommaDecimalCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so these checks show that parsing ignores the
        // current culture's separator.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // A number with a fraction comes back as a double and a whole one as an int, so 1.5
            // and 2 compare against an ArrayList of double and int.
            Assert.Equal(new ArrayList { 1.5, 2 }, LuaParse2.ParseString("{1.5, 2}"));
            Assert.Equal(2.5f, ConvertUtils.ChangeType4Csv("2.5", typeof(float)));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void NestedMembersAreCopiedAndNamedFieldsKept()
    {
        var to = ConvertUtils.CopyProbufFields(new Outer { inner = new Inner { x = 5 } }, new OuterLong());
        Assert.Equal(5L, to.inner.x);

        // Even with c named in the second table, the result still holds the unnamed field a as
        // well as c.
        var ht = ConvertUtils.Object2Hashtable(new Item { a = 1, c = "x" }, new Hashtable { { "c", true } });
        Assert.Equal(1, ht["a"]);
        Assert.Equal("x", ht["c"]);
    }

    [Fact]
    public void JsonDecodesWithIntNumbersAndFillsClasses()
    {
        var ht = MiniJSON.JsonDecode("{\"a\": 7, \"b\": [2.5, \"s\\u0041\", true, null], \"c\": {\"d\": -3}}") as Hashtable;
        Assert.Equal(7, (int)ht["a"]);
        Assert.Equal(new ArrayList { 2.5, "sA", true, null }, ht["b"]);
        Assert.Equal(-3, (int)((Hashtable)ht["c"])["d"]);
        // ChangeType4Hashtable also takes JSON text directly and fills the class from it.
        Assert.Equal(21, ConvertUtils.ChangeType4Hashtable<Item>("{\"a\":21,\"c\":\"z\"}").a);

        // Unclosed objects, trailing commas and text after the value each give null rather than an
        // exception.
        Assert.Null(MiniJSON.JsonDecode("{\"a\":1"));
        Assert.Null(MiniJSON.JsonDecode("[1,]"));
        Assert.Null(MiniJSON.JsonDecode("{} x"));
    }

    [Fact]
    public void LuaParseRejectsBrokenText()
    {
        // A failed parse throws and also records a message naming LuaParse2 and the input text in
        // MyExpception.ErrorList.
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{1,2"));
        Assert.Contains(MyExpception.ErrorList, s => s.Contains("LuaParse2") && s.Contains("{1,2"));
        // Rejected: keyed and positional entries in one table, a repeated key, and a tab between
        // entries.
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{a=1,2}"));
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{a=1,a=2}"));
        Assert.ThrowsAny<Exception>(() => LuaParse2.ParseString("{a=1,\tb=2}"));
    }
}

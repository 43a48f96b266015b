/*
 * Parses one fixed JSON answer into a HashObject tree and checks how the tree holds scalars,
 * nested objects and arrays. It then runs the Global readers and formatters on those nodes, on
 * boxed values and on raw text. Each test parses its own tree, so the tests share no state.
 */
using Xunit;
using Global = fortress.Global;

// A server answer read into a HashObject tree, and the game's readers and formatting of its values.
public class CoreDataTests
{
    /// <summary>
    /// gold is above Int32's maximum of 2147483647, so the tree must hold it as a long. The city's
    /// x and y are strings, which the readers must turn into numbers.
    /// </summary>
    const string Answer = "{\"name\":\"Arthur\",\"level\":7,\"gold\":3000000000,\"rate\":0.85,\"ok\":true," +
        "\"items\":[10,20,30],\"city\":{\"x\":\"12\",\"y\":\"-4\"}}";

    static HashObject Parse(string json)
    {
        return new JSONParse().Parse(json);
    }

    [Fact]
    public void JsonObjectsArraysAndScalarsBecomeTheTree()
    {
        HashObject ho = Parse(Answer);
        Assert.Equal("Arthur", ho["name"].Value);
        // The boxed value must be an Int32 to equal the int literal 7, while 3000000000 only
        // equals a long.
        Assert.Equal(7, ho["level"].Value);
        Assert.Equal(3000000000L, ho["gold"].Value);
        Assert.Equal(0.85, ho["rate"].Value);
        Assert.Equal(true, ho["ok"].Value);
        Assert.Equal("12", ho["city"]["x"].Value);
        // Array elements sit under the array-key prefix and their index.
        Assert.Equal("a", Global.ap);
        Assert.Equal(10, ho["items"]["a0"].Value);
        Assert.Equal(30, ho["items"][Global.ap + 2].Value);
        // Indexes run 0 to 2, so a3 is past the end and gives null like an absent key rather than
        // throwing.
        Assert.Null(ho["items"]["a3"]);
        Assert.Null(ho["missing"]);
    }

    [Fact]
    public void ReadersTakeHashObjectsBoxedValuesTextAndNull()
    {
        HashObject ho = Parse(Answer);
        Assert.Equal(7, Global.INT32(ho["level"]));
        Assert.Equal(-4, Global.INT32(ho["city"]["y"]));
        // Text with a fraction is cut toward zero, so "2.9" gives 2. A missing node and
        // non-numeric text give 0 instead of throwing.
        Assert.Equal(2, Global.INT32("2.9"));
        Assert.Equal(0, Global.INT32(ho["missing"]));
        Assert.Equal(0, Global.INT32("abc"));
        Assert.Equal(3000000000L, Global.INT64(ho["gold"]));
        // The double 0.85 must come back as the float nearest to it for this exact equality to
        // hold.
        Assert.Equal(0.85f, Global.FLOAT(ho["rate"]));
        Assert.Equal(1.5f, Global.FLOAT("1.5"));
        Assert.Equal(0f, Global.FLOAT(null));

        Assert.True(Global.ToBool(ho["ok"]));
        // ToBool counts "1" and "true" as true, and 0, "0" and a missing node as false.
        Assert.True(Global.ToBool("1"));
        Assert.True(Global.ToBool("true"));
        Assert.False(Global.ToBool("0"));
        Assert.False(Global.ToBool(0));
        Assert.False(Global.ToBool(ho["missing"]));

        Assert.Equal("Arthur", Global.GetString(ho["name"]));
        Assert.Equal("7", Global.GetString(ho["level"]));
        // GetString gives the empty string for null, and the number's text for a numeric node.
        Assert.Equal("", Global.GetString(null));
    }

    [Fact]
    public void ListValuesAndKeysComeInIndexOrder()
    {
        // Twelve elements make two-digit keys, and a plain string sort would put a10 and a11
        // before a2. Key 10 being a10 and values coming out as 0..11 show the order is numeric.
        HashObject list = Parse("[0,1,2,3,4,5,6,7,8,9,10,11]");
        object[] values = Global.GetObjectValues(list);
        Assert.Equal(12, values.Length);
        for (int i = 0; i < values.Length; i++)
        {
            Assert.Equal(i, Global.INT32(values[i]));
        }
        Assert.Equal("a10", Global.GetHashObjectKeys(list)[10]);
        // A missing list gives null rather than an empty array.
        Assert.Null(Global.GetObjectValues(list["missing"]));
    }

    [Fact]
    public void NumbersAreWrittenWithSeparatorsOrShortened()
    {
        Assert.Equal("999", Global.NumFormat(999));
        // Groups of three digits are split by commas, and a minus sign stays in front of the first
        // group.
        Assert.Equal("1,234,567", Global.NumFormat(1234567));
        Assert.Equal("-1,234", Global.NumFormat(-1234));

        Assert.Equal("999", Global.NumSimlify(999));
        // 12345 / 1000 = 12.345, shown with one decimal as 12.3k. 2500000 / 1000000 gives 2.5m.
        Assert.Equal("12.3k", Global.NumSimlify(12345));
        Assert.Equal("2.5m", Global.NumSimlify(2500000));
        // Only a million and more is shortened here.
        Assert.Equal("999,999", Global.NumOnlyToMillion(999999));
        Assert.Equal("1.5m", Global.NumOnlyToMillion(1500000));
    }

    [Fact]
    public void CountdownsShowHoursMinutesSecondsAndDays()
    {
        Assert.Equal("00:00:59", Global.timeFormatStr(59));
        // 3725 is 3600 + 120 + 5 seconds, so 01:02:05. 90061 is 86400 + 3661, one day plus
        // 01:01:01, and the day part appears only when there is one.
        Assert.Equal("01:02:05", Global.timeFormatStr(3725));
        Assert.Equal("1d 01:01:01", Global.timeFormatStr(90061));
        // A time already past shows as zero.
        Assert.Equal("00:00:00", Global.timeFormatStr(-5));
    }

    [Fact]
    public void ServerTimesAreReadAsSeconds()
    {
        HashObject ho = Parse("{\"eta\":1400000414,\"restime\":\"1400000000.25\"}");
        // A number and numeric text both come back as double seconds, keeping the fraction .25. A
        // missing node gives 0.
        Assert.Equal(1400000414.0, Global.parseTime(ho["eta"]));
        Assert.Equal(1400000000.25, Global.parseTime(ho["restime"]));
        Assert.Equal(0.0, Global.parseTime(ho["missing"]));
    }
}

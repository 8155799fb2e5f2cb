/*
 * Checks that MyXmlTools reads back what it writes. One item element is built in memory with both
 * writer families, then every XmlGet and XmlTagGet reader is tried on it three ways: on set
 * values, on empty values, and on a key that was never written. The log of the last case is
 * captured to count the reported misses.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

using UnityEngine;

using Xunit;

public class MyXmlToolsTests
{
    private static XmlElement Written()
    {
        MemoryStream stream = new MemoryStream();
        // A null encoding makes XmlTextWriter write UTF-8, and because WriteStartDocument is never
        // called, no XML declaration is written.
        XmlTextWriter writer = new XmlTextWriter(stream, null);
        writer.WriteStartElement("item");
        MyXmlTools.AddXmlElement(writer, "int", "7");
        MyXmlTools.AddXmlElement(writer, "str", "name");
        MyXmlTools.AddXmlElement(writer, "float", "1.5");
        MyXmlTools.AddXmlArray(writer, "ints", new List<int> { 1, 2, 3 });
        MyXmlTools.AddXmlArray(writer, "floats", new List<float> { 0.5f, 2f });
        // Positions are separated by ';' and x from y by ','; "1,2;3,4" reads back as (1, 2) and
        // (3, 4).
        MyXmlTools.AddXmlElement(writer, "pos", "1,2;3,4");
        // An empty value is written for each family so that the second test can tell empty from
        // missing.
        MyXmlTools.AddXmlElement(writer, "empty", "");
        // The tag writers reuse the same key names with other values, such as 8 against 7, so each
        // reader family must find only what its own writer wrote.
        MyXmlTools.AddXmlTagElement(writer, "int", "8");
        MyXmlTools.AddXmlTagElement(writer, "str", "tag");
        MyXmlTools.AddXmlTagElement(writer, "float", "2.5");
        MyXmlTools.AddXmlTagArray(writer, "ints", new List<int> { 4, 5 });
        MyXmlTools.AddXmlTagArray(writer, "floats", new List<float> { 1.5f });
        MyXmlTools.AddXmlTagElement(writer, "pos", "5,6;7");
        MyXmlTools.AddXmlTagElement(writer, "empty", "");
        writer.WriteEndElement();
        // Flush pushes the buffered text into the stream, and the rewind lets XmlDocument load it
        // from the start.
        writer.Flush();
        stream.Position = 0;
        XmlDocument document = new XmlDocument();
        document.Load(stream);
        return document.DocumentElement;
    }

    [Fact]
    public void WrittenAttributesAndTagsReadBack()
    {
        XmlElement item = Written();

        Assert.Equal(7, MyXmlTools.XmlGetInt(item, "int"));
        Assert.Equal("name", MyXmlTools.XmlGetStr(item, "str"));
        Assert.Equal(1.5f, MyXmlTools.XmlGetFloat(item, "float"));
        Assert.Equal(new int[] { 1, 2, 3 }, MyXmlTools.XmlGetIntArray(item, "ints"));
        Assert.Equal(new float[] { 0.5f, 2f }, MyXmlTools.XmlGetFloatArray(item, "floats"));
        Assert.Equal(new Vector2[] { new Vector2(1, 2), new Vector2(3, 4) }, MyXmlTools.XmlGetPosArray(item, "pos"));

        Assert.Equal(8, MyXmlTools.XmlTagGetInt(item, "int"));
        Assert.Equal("tag", MyXmlTools.XmlTagGetStr(item, "str"));
        Assert.Equal(2.5f, MyXmlTools.XmlTagGetFloat(item, "float"));
        Assert.Equal(new int[] { 4, 5 }, MyXmlTools.XmlTagGetIntArray(item, "ints"));
        Assert.Equal(new float[] { 1.5f }, MyXmlTools.XmlTagGetFloatArray(item, "floats"));
        // a position without its y stays (0, 0)
        Assert.Equal(new Vector2[] { new Vector2(5, 6), new Vector2(0, 0) }, MyXmlTools.XmlTagGetPosArray(item, "pos"));
    }

    [Fact]
    public void EmptyValuesGiveTheirDefaultsAndMissingKeysLogAnError()
    {
        XmlElement item = Written();

        // An empty value logs nothing: numbers give -1, strings the empty string and arrays no
        // items.
        Assert.Equal(-1, MyXmlTools.XmlGetInt(item, "empty"));
        Assert.Equal("", MyXmlTools.XmlGetStr(item, "empty"));
        Assert.Equal(-1f, MyXmlTools.XmlGetFloat(item, "empty"));
        Assert.Empty(MyXmlTools.XmlGetIntArray(item, "empty"));
        Assert.Empty(MyXmlTools.XmlGetFloatArray(item, "empty"));
        Assert.Empty(MyXmlTools.XmlGetPosArray(item, "empty"));
        Assert.Equal(-1, MyXmlTools.XmlTagGetInt(item, "empty"));
        Assert.Equal("", MyXmlTools.XmlTagGetStr(item, "empty"));
        Assert.Equal(-1f, MyXmlTools.XmlTagGetFloat(item, "empty"));
        Assert.Empty(MyXmlTools.XmlTagGetIntArray(item, "empty"));
        Assert.Empty(MyXmlTools.XmlTagGetFloatArray(item, "empty"));
        Assert.Empty(MyXmlTools.XmlTagGetPosArray(item, "empty"));

        // Host.Log captures both Debug.Log and Debug.LogError, so the count below holds whichever
        // of them the readers use.
        string log = Host.Log(() =>
        {
            Assert.Equal(-1, MyXmlTools.XmlGetInt(item, "none"));
            // A missing string gives null, not the empty string that an empty value gives, so
            // callers can tell the two cases apart.
            Assert.Null(MyXmlTools.XmlGetStr(item, "none"));
            Assert.Equal(-1f, MyXmlTools.XmlGetFloat(item, "none"));
            Assert.Empty(MyXmlTools.XmlGetIntArray(item, "none"));
            Assert.Empty(MyXmlTools.XmlGetFloatArray(item, "none"));
            Assert.Empty(MyXmlTools.XmlGetPosArray(item, "none"));
            Assert.Equal(-1, MyXmlTools.XmlTagGetInt(item, "none"));
            Assert.Null(MyXmlTools.XmlTagGetStr(item, "none"));
            Assert.Equal(-1f, MyXmlTools.XmlTagGetFloat(item, "none"));
            Assert.Empty(MyXmlTools.XmlTagGetIntArray(item, "none"));
            Assert.Empty(MyXmlTools.XmlTagGetFloatArray(item, "none"));
            Assert.Empty(MyXmlTools.XmlTagGetPosArray(item, "none"));
        });
        // Splitting on the message gives one more piece than its occurrences, so 12 means each of
        // the twelve readers logged it once.
        Assert.Equal(12, log.Split("Xml error : cannot find key none").Length - 1);
    }
}

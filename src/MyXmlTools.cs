/*
 * Static helpers that read typed values from XML and write them back. The XmlGet* methods read
 * attributes of an element, and the XmlTag* readers read the inner text of a child node found with
 * SelectSingleNode. Both families log an error when the key is missing and then return -1, null or
 * an empty array. Numbers are parsed with TryParse, so text that does not parse gives 0 instead of
 * an exception; floats use the invariant culture. The writers join lists with commas, the same
 * separator the array readers split on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using UnityEngine;

/// <summary>
/// xml工具类
/// </summary>
public class MyXmlTools
{

    #region 读取Xml元素值

    /// <summary>
    /// Gets the XML attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static int XmlGetInt(XmlElement element, string key)
    {
        // A missing attribute logs and returns -1, while an empty value returns -1 without a log,
        // so -1 can mean missing, empty or a stored "-1".
        XmlAttribute node = element.GetAttributeNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return -1;
        }

        string val = node.Value;
        if (string.IsNullOrEmpty(val))
        {
            return -1;
        }
        int v = 0;
        // A failed parse leaves v at 0, so "abc" reads as 0.
        int.TryParse(val, out v);
        return v;
    }


    /// <summary>
    /// Gets the XML attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static string XmlGetStr(XmlElement element, string key)
    {
        // A missing attribute gives null; an empty attribute gives an empty string.
        XmlAttribute node = element.GetAttributeNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return null;
        }

        return node.Value;
    }


    /// <summary>
    /// Gets the XML attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static float XmlGetFloat(XmlElement element, string key)
    {
        XmlAttribute node = element.GetAttributeNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return -1;
        }

        string val = node.Value;
        if (string.IsNullOrEmpty(val))
        {
            return -1;
        }
        float v = 0;
        // With the invariant culture, "1.5" reads as 1.5 whatever the device locale.
        float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        return v;
    }


    /// <summary>
    /// Gets the XML attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static int[] XmlGetIntArray(XmlElement element, string key)
    {
        XmlAttribute node = element.GetAttributeNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return new int[0];
        }

        string val = node.Value;
        if (string.IsNullOrEmpty(val))
        {
            return new int[0];
        }

        // Empty or bad items become 0 and keep their slot: "1,,3" gives [1, 0, 3], and "1,2,"
        // gives [1, 2, 0].
        string[] values = val.Split(',');
        int[] valueArray = new int[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            int v = 0;
            int.TryParse(values[i], out v);
            valueArray[i] = v;

        }
        return valueArray;
    }


    /// <summary>
    /// Gets the XML attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static float[] XmlGetFloatArray(XmlElement element, string key)
    {
        XmlAttribute node = element.GetAttributeNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return new float[0];
        }

        string val = node.Value;
        if (string.IsNullOrEmpty(val))
        {
            return new float[0];
        }

        string[] values = val.Split(',');
        float[] valueArray = new float[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            float v = 0;
            // Same splitting as the int version, with invariant-culture floats.
            float.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v);
            valueArray[i] = v;

        }
        return valueArray;
    }

    /// <summary>
    /// Reads pairs split by ';', each as "x,y" parsed as integers: "1,2;3,4" gives (1,2) and (3,4),
    /// while "1.5,2" gives x = 0.
    /// </summary>
    public static Vector2[] XmlGetPosArray(XmlElement element, string key)
    {
        XmlAttribute node = element.GetAttributeNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return new Vector2[0];
        }

        string val = node.Value;
        if (string.IsNullOrEmpty(val))
        {
            return new Vector2[0];
        }
        string[] all = val.Split(';');
        Vector2[] result = new Vector2[all.Length];
        int ind = 0;
        foreach (string item in all)
        {
            string[] sa = item.Split(new char[] { ',' });
            // Items with fewer than two parts stay at Vector2.zero but keep their slot, so the
            // result always has one entry per ';' item.
            if (sa.Length >= 2)
            {
                int x = 0;
                int.TryParse(sa[0], out x);
                int y = 0;
                int.TryParse(sa[1], out y);
                result[ind] = new Vector2(x, y);
            }
            ind++;
        }
        return result;
    }


    /// <summary>
    /// Adds the XML node.
    /// </summary>
    /// <param name="writer">Writer.</param>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    public static void AddXmlElement(XmlTextWriter writer, string key, string val)
    {
        // Writes an attribute key="val" on the element that is still open, so it must be called
        // after WriteStartElement and before any child content.
        writer.WriteStartAttribute(key, null);
        writer.WriteString(val);
        writer.WriteEndAttribute();    
    }


    /// <summary>
    /// Adds the Xml Array.
    /// </summary>
    /// <param name="writer">Writer.</param>
    /// <param name="key">Key.</param>
    /// <param name="valList">Value.</param>
    public static void AddXmlArray(XmlTextWriter writer, string key, IList valList)
    {
        string val = string.Empty;
        for (int i = 0; i < valList.Count; i++)
        {
            // The invariant culture writes 0.5 as "0.5", which the float readers parse back.
            // [1,2,3] becomes "1,2,3", and an empty list gives an empty value that the readers
            // return as an empty array.
            val += Convert.ToString(valList[i], CultureInfo.InvariantCulture);
            if (i < valList.Count - 1)
            {
                val += ",";
            }
        }
        // Stored as an attribute, to be read back with XmlGetIntArray or XmlGetFloatArray.
        AddXmlElement(writer, key, val);
    }

    /// <summary>
    /// Adds the XML node.
    /// </summary>
    /// <param name="writer">Writer.</param>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    public static void AddXmlTagElement(XmlTextWriter writer, string key, string val)
    {
        // Writes a child element <key>val</key>, which the XmlTagGet* readers read back.
        writer.WriteStartElement(key);
        writer.WriteValue(val);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Adds the Xml Array.
    /// </summary>
    /// <param name="writer">Writer.</param>
    /// <param name="key">Key.</param>
    /// <param name="valList">Value.</param>
    public static void AddXmlTagArray(XmlTextWriter writer, string key, IList valList)
    {
        string val = string.Empty;
        for (int i = 0; i < valList.Count; i++)
        {
            // Same joining as AddXmlArray, stored as element text instead.
            val += Convert.ToString(valList[i], CultureInfo.InvariantCulture);
            if (i < valList.Count - 1)
            {
                val += ",";
            }
        }
        AddXmlTagElement(writer, key, val);
    }

    /// <summary>
    /// Gets the XML tag value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static int XmlTagGetInt(XmlElement element, string key)
    {
        // The key is an XPath relative to the element; a plain name selects the first child with
        // that name.
        XmlNode node = element.SelectSingleNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return -1;
        }


        // InnerText joins the text of all descendants, so nested markup is read as one string.
        string val = node.InnerText;
        if (string.IsNullOrEmpty(val))
        {
            return -1;
        }
        int v = 0;
        // Unparseable text reads as 0, empty text as -1.
        int.TryParse(val, out v);
        return v;
    }

    /// <summary>
    /// Gets the XML tag str.
    /// </summary>
    /// <returns>The XML tag str.</returns>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static string XmlTagGetStr(XmlElement element, string key)
    {
        XmlNode node = element.SelectSingleNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return null;
        }

        // Unlike the attribute reader, an empty child gives "" and a missing one gives null.
        return node.InnerText;
    }

    /// <summary>
    /// Gets the XML tag value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static float XmlTagGetFloat(XmlElement element, string key)
    {
        XmlNode node = element.SelectSingleNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return -1;
        }

        string val = node.InnerText;
        if (string.IsNullOrEmpty(val))
        {
            return -1;
        }
        float v = 0;
        // Invariant culture, matching AddXmlTagArray's output.
        float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        return v;
    }

    /// <summary>
    /// Gets the XML tag array.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static int[] XmlTagGetIntArray(XmlElement element, string key)
    {
        XmlNode node = element.SelectSingleNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return new int[0];
        }

        string val = node.InnerText;
        if (string.IsNullOrEmpty(val))
        {
            return new int[0];
        }

        // "1,,3" gives [1, 0, 3], matching the attribute version.
        string[] values = val.Split(',');
        int[] valueArray = new int[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            int v = 0;
            int.TryParse(values[i], out v);
            valueArray[i] = v;

        }
        return valueArray;
    }

    /// <summary>
    /// Gets the XML tag array.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static float[] XmlTagGetFloatArray(XmlElement element, string key)
    {
        XmlNode node = element.SelectSingleNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return new float[0];
        }

        string val = node.InnerText;
        if (string.IsNullOrEmpty(val))
        {
            return new float[0];
        }

        // Items that do not parse become 0 in place.
        string[] values = val.Split(',');
        float[] valueArray = new float[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            float v = 0;
            float.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v);
            valueArray[i] = v;

        }
        return valueArray;
    }

    /// <summary>
    /// Gets the XML tag position array.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="key">Key.</param>
    public static Vector2[] XmlTagGetPosArray(XmlElement element, string key)
    {
        XmlNode node = element.SelectSingleNode(key);
        if (node == null)
        {
            Debug.LogError("Xml error : cannot find key " + key);
            return new Vector2[0];
        }

        string val = node.InnerText;
        if (string.IsNullOrEmpty(val))
        {
            return new Vector2[0];
        }
        // Same format as XmlGetPosArray: ';' between pairs and ',' inside a pair, parsed as
        // integers.
        string[] all = val.Split(';');
        Vector2[] result = new Vector2[all.Length];
        int ind = 0;
        foreach (string item in all)
        {
            string[] sa = item.Split(new char[] { ',' });
            if (sa.Length >= 2)
            {
                int x = 0;
                int.TryParse(sa[0], out x);
                int y = 0;
                int.TryParse(sa[1], out y);
                result[ind] = new Vector2(x, y);
            }
            ind++;
        }
        return result;
    }
    #endregion
}

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class Transform
{
    /// <summary>
    /// Josnn 转 JSON
    /// </summary>
    public static JToken JsonToJson(this string json)
    {
        return JToken.Parse(json);
    }

    /// <summary>
    /// XML 转 JSON
    /// </summary>
    public static JToken XmlToJson(this string xml)
    {
        XmlDocument XmlObj = new XmlDocument();
        // A null resolver stops external DTDs and entities from being fetched while loading.
        XmlObj.XmlResolver = null;
        XmlObj.LoadXml(xml);

        return XmlToJson(XmlObj);
    }

    /// <summary>
    /// XmlNode 转 JSON
    /// </summary>
    public static JToken XmlToJson(this XmlNode node)
    {
        return JsonToJson(JsonConvert.SerializeXmlNode(node));
    }

    /// <summary>
    /// XmlNode 转 JSON String
    /// </summary>
    public static string XmlToJsonString(this XmlNode node)
    {
        // Only CRLF pairs are removed; a lone "\n" or "\r" stays in the output.
        return JsonConvert.SerializeXmlNode(node).Replace("\r\n", "");
    }

    /// <summary>
    /// Object 转 JSON
    /// </summary>
    public static JToken ObjectToJson(this object obj)
    {
        return JsonToJson(JsonConvert.SerializeObject(obj));
    }

    /// <summary>
    /// Object 转 JSON String
    /// </summary>
    public static string ObjectToJsonString(this object obj)
    {
        return JsonConvert.SerializeObject(obj).Replace("\r\n", "");
    }

    /// <summary>
    /// XML 转 XmlNode
    /// </summary>
    public static XmlNode XmlToXml(this string xml)
    {
        XmlDocument XmlObj = new XmlDocument();
        XmlObj.XmlResolver = null;
        XmlObj.LoadXml(xml);

        return XmlObj;
    }

    /// <summary>
    /// JSON 转 XMLNode
    /// </summary>
    public static XmlNode JsonToXml(this string json, String RootName = "root", String ChildName = "child")
    {
        return JsonToXml(JToken.Parse(json), RootName, ChildName);
    }

    /// <summary>
    /// JToken 转 XmlNode
    /// </summary>
    public static XmlNode JsonToXml(this JToken jobj, String RootName = "root", String ChildName = "child")
    {
        // A JObject already shaped as {RootName:{ChildName:[...]}} or {RootName:{...}} with no
        // ChildName is converted as-is, so its own RootName becomes the document element; any
        // other object is wrapped in a new RootName element.
        if (jobj.GetType() == typeof(JObject))
        {
            if (jobj[RootName] != null && jobj[RootName].GetType() == typeof(JObject) && (jobj[RootName][ChildName] != null && jobj[RootName][ChildName].GetType() == typeof(JArray) || jobj[RootName][ChildName] == null))
            {
                return JsonConvert.DeserializeXmlNode(jobj.ToString());
            }

            return JsonConvert.DeserializeXmlNode(jobj.ToString(), RootName);
        }

        //多个节点
        System.Text.StringBuilder SB = new System.Text.StringBuilder("<" + RootName + ">");

        // Anything that is not a JObject is cast to JArray here, so a bare value such as a string
        // or number throws an InvalidCastException.
        foreach (JToken jToken in (JArray)jobj)
        {
            // Each array item is converted with ChildName passed as its root name, so every item
            // becomes a ChildName element; a nested array inside an item uses the default "child"
            // for its own items.
            if (jToken is JValue)
            {
                XmlElement XmlElementObj = new XmlDocument().CreateElement(ChildName);
                XmlElementObj.InnerText = jToken.ToString();
                SB.Append(XmlElementObj.OuterXml);
                continue;
            }

            SB.Append(JsonToXml(jToken, ChildName).OuterXml);
        }

        SB.Append("</" + RootName + ">");

        return XmlToXml(SB.ToString());
    }

    /// <summary>
    /// JToken 转 XmlNode String
    /// </summary>
    public static string JsonToXmlString(this JToken jobj, String RootName = "root", String ChildName = "child")
    {
        return JsonToXml(jobj, RootName, ChildName).OuterXml.Replace("\r\n", "");
    }

    /// <summary>
    /// Object 转 XmlNode
    /// </summary>
    public static XmlNode ObjectToXml(this object obj)
    {
        // A string is treated as XML text and parsed, not serialized as a string object.
        if (obj.GetType() == typeof(String))
        {
            return XmlToXml(obj.ToString());
        }

        StringBuilder SB = new StringBuilder();

        // The writer must be disposed before SB is read so all buffered output is flushed into it.
        using (XmlWriter XmlWriterObj = XmlWriter.Create(SB))
        {
            XmlSerializer XmlSerializerObj = new XmlSerializer(obj.GetType());
            XmlSerializerObj.Serialize(XmlWriterObj, obj);
        }

        return XmlToXml(SB.ToString());
    }

    /// <summary>
    /// Object 转 XmlNode String
    /// </summary>
    public static string ObjectToXmlString(this object obj)
    {
        return ObjectToXml(obj).OuterXml.Replace("\r\n", "");
    }

    /// <summary>
    /// Josnn 转 List
    /// </summary>
    public static List<T> JsonToList<T>(this string json)
    {
        return JsonConvert.DeserializeObject<List<T>>(json);
    }

    /// <summary>
    /// Josnn 转 Object
    /// </summary>
    public static T JsonToObject<T>(this string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// JToken 转 List
    /// </summary>
    public static List<T> JsonToList<T>(this JToken json)
    {
        return JsonConvert.DeserializeObject<List<T>>(json.ToString());
    }

    /// <summary>
    /// JToken 转 Object
    /// </summary>
    public static T JsonToObject<T>(this JToken json)
    {
        return JsonConvert.DeserializeObject<T>(json.ToString());
    }

    /// <summary>
    /// XML 转 List
    /// </summary>
    public static List<T> XmlToList<T>(this string xml)
    {
        // The string is re-encoded as UTF-8 bytes for the reader; an encoding declared in the XML
        // that differs from UTF-8 can make the parse fail.
        using (Stream XmlStreamObj = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
        {
            using (XmlReader XmlReaderObj = XmlReader.Create(XmlStreamObj))
            {
                XmlSerializer XmlSerializerObj = new XmlSerializer(typeof(List<T>));

                // The serializer is built for List<T>, so the deserialized object is a List<T>.
                return (List<T>)XmlSerializerObj.Deserialize(XmlReaderObj);
            }
        }
    }

    /// <summary>
    /// XML 转 Object
    /// </summary>
    public static T XmlToObject<T>(this string xml)
    {
        using (Stream XmlStreamObj = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
        {
            using (XmlReader XmlReaderObj = XmlReader.Create(XmlStreamObj))
            {
                XmlSerializer XmlSerializerObj = new XmlSerializer(typeof(T));

                return (T)XmlSerializerObj.Deserialize(XmlReaderObj);
            }
        }
    }

    /// <summary>
    /// JToken 转 String
    /// </summary>
    public static string JsonToString(this JToken json)
    {
        // JToken.ToString() is indented, so removing CRLF leaves the indentation spaces in place.
        return json.ToString().Replace("\r\n", "");
    }

    /// <summary>
    /// XmlNode 转 string
    /// </summary>
    public static string XmlToString(this XmlNode xml)
    {
        return xml.OuterXml.Replace("\r\n", "");
    }
}

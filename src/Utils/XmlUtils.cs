/*
 * Reads and writes XML save files under the app's persistent data folder, and converts typed
 * values to and from XML attributes and child elements. A save writes a temporary file first, then
 * that file either replaces the main file (optionally keeping the old one as a backup) or is moved
 * into place. A load that cannot read or parse the main file falls back to the backup and, if that
 * parses, copies it back over the main file. Every attribute getter goes through a TryGetAttrValue
 * overload that parses with invariant culture, and the list and dictionary loaders and savers pair
 * up by element name and the "name"/"value" attributes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

using EvbeRo.State.Common;

namespace EvbeRo.Utils.XmlUtils
{
  //  ***************************************************
  //  Работа с (де)сериализацией UnityEngine объектов

  public static partial class XmlUtils
  {
    //  ***************************************************

    public const string TempExt = ".tmp";
    /// <summary>
    /// Suffixes appended to a save name: the temporary file written before the swap, and the
    /// previous version that File.Replace keeps.
    /// </summary>
    public const string BackupExt = ".bac";

    /// <summary>
    /// Path.Combine puts a relative name under persistentDataPath, and the name may include
    /// subfolders; an absolute name would replace the base folder entirely.
    /// </summary>
    public static string XmlDocumentPathFromName(string name) => Path.Combine(Application.persistentDataPath, name);

    /// <summary>
    /// Returns false instead of throwing. A failure at any step, including a missing folder or a
    /// locked file, is logged and leaves the existing main file as it was.
    /// </summary>
    public static bool SaveXmlDocument(XmlDocument xmldoc, string name, bool encrypt, bool withBackup)
    {
        var path = XmlDocumentPathFromName(name);
        var tmpPath = XmlDocumentPathFromName(name + TempExt);
        // A null backup path makes File.Replace discard the old main file instead of keeping it.
        var bakPath = withBackup ? XmlDocumentPathFromName(name + BackupExt) : null;
        try
        {
            // With encrypt set, the outer XML text goes through LangUtils.StringToBase64, so the
            // load side must pass tryToDecode to read it back.
            if (encrypt)
            {
                var text = LangUtils.StringToBase64(xmldoc.OuterXml);
                // WriteAllText overwrites a temp file left behind by an earlier interrupted save.
                File.WriteAllText(tmpPath, text);
            }
            else
            {
                xmldoc.Save(tmpPath);
            }

            // Replace needs an existing destination and Move throws if one exists, so the branch
            // picks the call that fits. On a first save there is no main file, and therefore no
            // backup is made.
            if (File.Exists(path))
                File.Replace(tmpPath, path, bakPath);
            else
                File.Move(tmpPath, path);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogFormat("SaveXmlDocument exception: Name ({0}), Encrypt ({1}), Exception ({2})", name, encrypt, e.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns the parsed document, or null when both the main and the backup file fail to read or
    /// parse.
    /// </summary>
    public static XmlDocument LoadXmlDocumentFromSave(string name, bool tryToDecode)
    {
        var path = XmlDocumentPathFromName(name);
        try
        {
            // LoadXmlDocumentFromText returns null on unparsable text instead of throwing, so that
            // case is handled separately from the catch below, which covers read errors such as a
            // missing file.
            var xmldoc = LoadXmlDocumentFromText(File.ReadAllText(path), tryToDecode);
            if (xmldoc == null)
            {
                Debug.LogFormat("LoadXmlDocumentFromSave backup file used: Name ({0})", name);
                // Tries the backup file, which has no catch of its own here and may itself return
                // null.
                xmldoc = LoadXmlDocumentFromBackupSave(name, tryToDecode);
            }
            return xmldoc;
        }
        catch (Exception e)
        {
            Debug.LogFormat("LoadXmlDocumentFromSave backup file used: Name ({0}), Exception ({1})", name, e.Message);
            // Read failures, for example a main file that does not exist yet, also fall back to
            // the backup, so a first run with neither file ends in null.
            return LoadXmlDocumentFromBackupSave(name, tryToDecode);
        }
    }

    /// <summary>
    /// Loads the backup with the same decode setting as the main file. Only a document that parses
    /// is copied back over the main file, so an unreadable backup never overwrites anything.
    /// </summary>
    static XmlDocument LoadXmlDocumentFromBackupSave(string name, bool tryToDecode)
    {
        var path = XmlDocumentPathFromName(name + BackupExt);
        try
        {
            var xmldoc = LoadXmlDocumentFromText(File.ReadAllText(path), tryToDecode);
            // The restored copy keeps later loads from hitting the broken main file again.
            if (xmldoc != null)
                RestoreSaveFromBackup(name);

            return xmldoc;
        }
        catch(Exception e)
        {
            Debug.LogFormat("LoadXmlDocumentFromBackupSave exception: Name ({0}), Exception ({1})", name, e.Message);
            return null;
        }
    }

    /// <summary>
    /// Overwrites the main file with the backup. Errors are only logged, because the caller already
    /// holds the parsed document.
    /// </summary>
    static void RestoreSaveFromBackup(string name)
    {
        var path = XmlDocumentPathFromName(name);
        var bak = XmlDocumentPathFromName(name + BackupExt);
        try
        {
            File.Copy(bak, path, true);
        }
        catch(Exception e)
        {
            Debug.LogFormat("RestoreSaveFromBackup exception: Name ({0}), Exception ({1})", name, e.Message);
        }
    }

    /// <summary>
    /// Loads an XML text asset from a Resources folder by its resource path, without the extension.
    /// Assets are never decoded from Base64.
    /// </summary>
    public static XmlDocument LoadXmlDocumentFromAssets(string filename)
    {
        var ta = Resources.Load<TextAsset>(filename);
        // Unity's bool conversion treats a missing asset as false; empty text is rejected before
        // parsing.
        if (!ta || string.IsNullOrEmpty(ta.text))
            return null;

        return LoadXmlDocumentFromText(ta.text, false);
    }

    /// <summary>
    /// Returns null when no attempt parses; exceptions never escape. With tryToDecode set, the
    /// decoded text is tried first.
    /// </summary>
    public static XmlDocument LoadXmlDocumentFromText(string text, bool tryToDecode)
    {
        if (tryToDecode)
        {
            try
            {
                // TextToXmlDocument returns null instead of throwing, so this return ends the
                // method even when decoding works but the result is not XML. The plain parse below
                // runs only when StringFromBase64 throws or tryToDecode is false.
                return TextToXmlDocument(LangUtils.StringFromBase64(text));
            }
            catch (Exception) {}
        }

        try
        {
            return TextToXmlDocument(text);
        }
        catch (Exception)
        {}

        return null;
    }

    /// <summary>
    /// Parses a whole string into an XmlDocument through an XmlReader, mapping any parse error to
    /// null.
    /// </summary>
    static XmlDocument TextToXmlDocument(string text)
    {
        try
        {
            var settings = new XmlReaderSettings();
            // Comments are dropped, so the loaded tree holds no comment nodes for the
            // child-scanning helpers to run into.
            settings.IgnoreComments = true;
            using (var rdr = XmlReader.Create(new StringReader(text), settings))
            {
                var xmldoc = new XmlDocument();
                xmldoc.Load(rdr);
                return xmldoc;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
    //  ***************************************************

    public static bool HasAttrValue(XmlNode node, string name)
    {
      // Uses the string overload, so an attribute that exists counts even when its value is empty.
      string res = null;
      return TryGetAttrValue(node, name, out res);
    }


    /// <summary>
    /// Each GetAttrValue overload returns def when the attribute is missing or fails to parse as
    /// the requested type. The overload is picked by the type of def.
    /// </summary>
    public static bool GetAttrValue(this XmlNode node, string name, bool def)
    {
      bool res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static uint GetAttrValue(this XmlNode node, string name, uint def)
    {
      uint res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static int GetAttrValue(this XmlNode node, string name, int def)
    {
      int res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    /// <summary>
    /// The ulong, long, float and double overloads lack the this modifier, so they are called as
    /// XmlUtils.GetAttrValue(node, ...), not as extensions.
    /// </summary>
    public static ulong GetAttrValue(XmlNode node, string name, ulong def)
    {
      ulong res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static long GetAttrValue(XmlNode node, string name, long def)
    {
      long res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static float GetAttrValue(XmlNode node, string name, float def)
    {
      float res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static double GetAttrValue(XmlNode node, string name, double def)
    {
      double res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    /// <summary>
    /// An attribute present with an empty value returns "", not _default.
    /// </summary>
    public static string GetAttrValue(this XmlNode node, string name, string _default)
    {
      string res;
      if (!TryGetAttrValue(node, name, out res))
        return _default;

      return res;
    }

    /// <summary>
    /// For required keys: a missing or empty attribute throws a UnityException naming the
    /// attribute.
    /// </summary>
    public static string GetNotEmptyStringAttr(this XmlNode node, string name)
    {
      string res;
      if (!TryGetAttrValue(node, name, out res) || string.IsNullOrEmpty(res))
        throw new UnityException("XmlUtils. GetNotEmptyStringAttr. string attribute wrong(" + name + ")");

      return res;
    }

    /// <summary>
    /// Accepts either a Unix timestamp or one of the two text formats in TryGetAttrValue(DateTime),
    /// otherwise returns def.
    /// </summary>
    public static DateTime GetAttrValue(this XmlNode node, string name, DateTime def)
    {
      DateTime res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static TimeDelta GetAttrValue(this XmlNode node, string name, TimeDelta def)
    {
      TimeDelta res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    public static SystemLanguage GetAttrValue(this XmlNode node, string name, SystemLanguage def)
    {
      SystemLanguage res;
      if (!TryGetAttrValue(node, name, out res))
        return def;

      return res;
    }

    /// <summary>
    /// node must be an element. For nodes without attributes, such as text nodes, Attributes is
    /// null and this line throws.
    /// </summary>
    public static bool TryGetAttrValue(XmlNode node, string name, out bool result)
    {
      var attr = node.Attributes[name];
      // bool.TryParse ignores case and surrounding whitespace, so "True", "false" and " TRUE " all
      // parse; "1" and "yes" do not.
      if (attr != null && bool.TryParse(attr.Value, out result))
        return true;

      // The out value is reset on failure because a failed TryParse leaves it at false or zero
      // anyway; callers should rely on the returned flag.
      result = false;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out uint result)
    {
      var attr = node.Attributes[name];
      // NumberStyles.Any with the invariant culture allows thousands separators and surrounding
      // whitespace, so "1,000" reads as 1000. A negative value such as "-1" fails for uint and
      // yields 0 with false.
      if (attr != null && uint.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return true;

      result = 0;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out int result)
    {
      var attr = node.Attributes[name];
      if (attr != null && int.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return true;

      result = 0;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out ulong result)
    {
      var attr = node.Attributes[name];
      if (attr != null && ulong.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return true;

      result = 0;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out long result)
    {
      var attr = node.Attributes[name];
      if (attr != null && long.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return true;

      result = 0;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out float result)
    {
      var attr = node.Attributes[name];
      // Invariant culture means the decimal separator is always '.', matching the invariant
      // formatting in AddAttrValue and TryChangeAttr for floats. "1.5" reads as 1.5 whatever the
      // device locale is.
      if (attr != null && float.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return true;

      result = 0;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out double result)
    {
      var attr = node.Attributes[name];
      if (attr != null && double.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return true;

      result = 0;
      return false;
    }

    /// <summary>
    /// Returns the raw attribute text without trimming; a missing attribute gives "" and false.
    /// </summary>
    public static bool TryGetAttrValue(XmlNode node, string name, out string result)
    {
      var attr = node.Attributes[name];
      if (attr != null)
      {
        result = attr.Value;
        return true;
      }

      result = string.Empty;
      return false;
    }

    /// <summary>
    /// The long overload is tried first, so a purely numeric value is always taken as a Unix
    /// timestamp through TimeUtils.ConvertFromUnixTimestamp. Only non-numeric text reaches the two
    /// formats below.
    /// </summary>
    public static bool TryGetAttrValue(XmlNode node, string name, out DateTime result)
    {
      long timeStamp;
      if (TryGetAttrValue(node, name, out timeStamp))
      {
        result = TimeUtils.ConvertFromUnixTimestamp(timeStamp);
        return true;
      }

      var str = string.Empty;
      if (TryGetAttrValue(node, name, out str))
      {
        // Hours and minutes are separated by '-', not ':', in this exact pattern. The date-only
        // pattern follows as a fallback.
        if (DateTime.TryParseExact(str, "yyyy-MM-dd HH-mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
          return true;

        if (DateTime.TryParseExact(str, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
          return true;
      }

      // On failure the result is DateTime.MinValue. GetAttrValue replaces that with its own
      // default.
      result = DateTime.MinValue;
      return false;
    }

    /// <summary>
    /// A TimeDelta is stored as a whole number of milliseconds (the long that TimeDelta.MsLong
    /// writes), and TimeDelta.FromMsLong rebuilds it.
    /// </summary>
    public static bool TryGetAttrValue(XmlNode node, string name, out TimeDelta result)
    {
      long ms_long;
      if (TryGetAttrValue(node, name, out ms_long))
      {
        result = TimeDelta.FromMsLong(ms_long);
        return true;
      }

      result = TimeDelta.Zero;
      return false;
    }

    public static bool TryGetAttrValue(XmlNode node, string name, out SystemLanguage result)
    {
      string str;
      if (TryGetAttrValue(node, name, out str))
      {
        try
        {
          // Enum.Parse here matches case-sensitively, so "English" parses and "english" throws
          // into the catch. A numeric string parses as the underlying enum value.
          result = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), str);
          return true;
        }
        catch (Exception)
        {}
      }

      // A missing attribute and an unknown name both end as SystemLanguage.Unknown with false.
      result = SystemLanguage.Unknown;
      return false;
   }
    //  ***************************************************

    public static void AddAttrValue(this XmlElement elem, string name, bool value) => AddAttrValue(elem, name, value.ToString());
    /// <summary>
    /// Every typed AddAttrValue formats its value and passes it to the string overload, which
    /// appends a new attribute to elem.
    /// </summary>
    public static void AddAttrValue(this XmlElement elem, string name, uint value) => AddAttrValue(elem, name, value.ToString());
    public static void AddAttrValue(this XmlElement elem, string name, int value) => AddAttrValue(elem, name, value.ToString());
    public static void AddAttrValue(XmlElement elem, string name, ulong value) => AddAttrValue(elem, name, value.ToString());
    public static void AddAttrValue(XmlElement elem, string name, long value) => AddAttrValue(elem, name, value.ToString());
    /// <summary>
    /// Invariant formatting writes '.' as the decimal separator, so TryGetAttrValue(float) reads
    /// the value back under any locale.
    /// </summary>
    public static void AddAttrValue(XmlElement elem, string name, float value) => AddAttrValue(elem, name, value.ToString(CultureInfo.InvariantCulture));
    public static void AddAttrValue(XmlElement elem, string name, double value) => AddAttrValue(elem, name, value.ToString(CultureInfo.InvariantCulture));
    public static void AddAttrValue(this XmlElement elem, string name, string value)
    {
        // The attribute comes from elem's own document, so elem must belong to a document
        // (OwnerDocument non-null). value must be non-null, because ToString is called on it.
        XmlAttribute attr = elem.OwnerDocument.CreateAttribute(name);
        attr.Value = value.ToString();
        // Append on an attribute collection replaces an existing attribute with the same name, so
        // calling this twice with one name leaves a single attribute.
        elem.Attributes.Append(attr);
    }

    /// <summary>
    /// Written as TimeUtils.ConvertToUnixTimestamp output, which the timestamp branch of
    /// TryGetAttrValue(DateTime) reads back.
    /// </summary>
    public static void AddAttrValue(this XmlElement elem, string name, DateTime value) => AddAttrValue(elem, name, TimeUtils.ConvertToUnixTimestamp(value));
    /// <summary>
    /// Stored as milliseconds through MsLong, the form that TryGetAttrValue(TimeDelta) expects.
    /// </summary>
    public static void AddAttrValue(this XmlElement elem, string name, TimeDelta value) => AddAttrValue(elem, name, value.MsLong);
    /// <summary>
    /// The enum name is written (for example "English"), which the case-sensitive Enum.Parse on
    /// load accepts.
    /// </summary>
    public static void AddAttrValue(this XmlElement elem, string name, SystemLanguage value) => AddAttrValue(elem, name, value.ToString());

    //  ***************************************************

    public static bool TryChangeAttr(XmlNode node, string name, Func<bool, bool> map_func)
    {
      // Each TryChangeAttr reads the attribute as its type, passes it through map_func and writes
      // the result back into the same attribute. It returns false and changes nothing when the
      // attribute is missing or does not parse. For example, "3" with x => x + 1 becomes "4".
      bool val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        // The indexer is read again here; it is non-null because TryGetAttrValue just found this
        // attribute.
        node.Attributes[name].Value = map_func(val).ToString();
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<uint, uint> map_func)
    {
      uint val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        node.Attributes[name].Value = map_func(val).ToString();
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<int, int> map_func)
    {
      int val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        node.Attributes[name].Value = map_func(val).ToString();
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<ulong, ulong> map_func)
    {
      ulong val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        node.Attributes[name].Value = map_func(val).ToString();
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<long, long> map_func)
    {
      long val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        node.Attributes[name].Value = map_func(val).ToString();
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<float, float> map_func)
    {
      float val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        // Written with invariant culture so the next TryChangeAttr or GetAttrValue call parses it
        // the same way.
        node.Attributes[name].Value = map_func(val).ToString(CultureInfo.InvariantCulture);
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<double, double> map_func)
    {
      double val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        node.Attributes[name].Value = map_func(val).ToString(CultureInfo.InvariantCulture);
        return true;
      }

      return false;
    }

    public static bool TryChangeAttr(XmlNode node, string name, Func<string, string> map_func)
    {
      string val;
      //  Если атрибут дотупен для чтения, то его можно и изменить
      if (TryGetAttrValue(node, name, out val))
      {
        // The string overload never fails to parse, so any existing attribute is rewritten,
        // including one with an empty value.
        node.Attributes[name].Value = map_func(val);
        return true;
      }

      return false;
    }

    //  ***************************************************

    public static XmlNode SelectSingleNode(XmlNode parent, string name)
    {
      // Searches direct children only, by qualified Name, and returns the first match. This is not
      // an XPath lookup; a null parent gives null.
      if (parent == null)
        return null;

      foreach (XmlNode node in parent.ChildNodes)
      {
        if (node.Name == name)
          return node;
      }

      return null;
    }

    /// <summary>
    /// Searches only the first direct child named parentName, then the first child of it named
    /// name. The break stops the scan even when that parent holds no match. parent must not be
    /// null.
    /// </summary>
    public static XmlNode SelectSingleNode(XmlNode parent, string parentName, string name)
    {
      //  Work with easiest variant !
      foreach (XmlNode node in parent.ChildNodes)
      {
          if (node.Name == parentName)
          {
              foreach (XmlNode child in node.ChildNodes)
              {
                  if (child.Name == name)
                      return child;
              }
              break;
          }
      }

      return null;
    }

    /// <summary>
    /// Finds the first direct child called name, which is a plain name match and not XPath. Returns
    /// init unchanged when no child matches or init is null, and otherwise returns whatever
    /// init.Load returns.
    /// </summary>
    public static T LoadFromXPath<T>(XmlNode parent, string name, T init) where T : XmlNodeLoadable<T>
    {
      XmlNode node = null;

      //  Work with easiest variant !
      foreach (XmlNode child in parent.ChildNodes)
      {
        if (child.Name == name)
        {
          node = child;
          break;
        }
      }

      if (init == null || node == null)
        return init;

      return init.Load(node);
    }

    /// <summary>
    /// Unlike the other two-level lookups, the outer loop does not break, so every parentName child
    /// is searched and a match in a later one overwrites an earlier one.
    /// </summary>
    public static T LoadFromXPath<T>(XmlNode parent, string parentName, string name, T init) where T : XmlNodeLoadable<T>
    {
      XmlNode node = null;

      //  Work with easiest variant !
      foreach (XmlNode child in parent.ChildNodes)
      {
        if (child.Name == parentName)
        {
          foreach (XmlNode child_of_child in child.ChildNodes)
          {
            if (child_of_child.Name == name)
            {
              node = child_of_child;
              break;
            }
          }
        }
      }

      if (init == null || node == null)
        return init;

      return init.Load(node);
    }

    /// <summary>
    /// The XPath form: parent.SelectSingleNode resolves to XmlNode's instance method, because the
    /// static overload in this class is not an extension. A malformed expression therefore throws
    /// an XPathException instead of returning init.
    /// </summary>
    public static T LoadFromXPathStrict<T>(XmlNode parent, string xpath, T init) where T : XmlNodeLoadable<T>
    {
      var node = parent.SelectSingleNode(xpath);
      if (init == null || node == null)
        return init;

      return init.Load(node);
    }

    /// <summary>
    /// Collects one int per direct child named name. A missing or unparsable attribute adds attrDef
    /// instead of skipping the item, so &lt;i v="3"/&gt;&lt;i/&gt; with attrDef -1 yields [3, -1].
    /// </summary>
    public static List<int> LoadNodeList(this XmlNode node, string name, string attrName, int attrDef)
    {
      var res = new List<int>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name == name)
          res.Add(GetAttrValue(child, attrName, attrDef));
      }

      return res;
    }

    /// <summary>
    /// Reads only the first parentName child; later children with that name are ignored because of
    /// the break.
    /// </summary>
    public static List<int> LoadNodeList(XmlNode node, string parentName, string name, string attrName, int attrDef)
    {
        var res = new List<int>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name == parentName)
            {
                foreach (XmlNode child_of_child in child.ChildNodes)
                {
                    if (child_of_child.Name == name)
                        res.Add(GetAttrValue(child_of_child, attrName, attrDef));
                }
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// A child without a non-empty attrName attribute throws through GetNotEmptyStringAttr and
    /// aborts the whole list.
    /// </summary>
    public static List<string> LoadNodeList(XmlNode node, string name, string attrName)
    {
        var res = new List<string>();
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name == name)
                res.Add(GetNotEmptyStringAttr(child, attrName));
        }

        return res;
    }

    //  ***************************************************

    public static List<T> LoadNodeList<T>(this XmlNode node, string name, Func<int, T> factory) where T : XmlNodeLoadable<T>
    {
      // factory receives res.Count, the number of items kept so far, so an item skipped because
      // factory returned null does not use up an index.
      var res = new List<T>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name != name)
          continue;

        var val = factory(res.Count);
        if (val == null)
            continue;

        // The value returned by Load is ignored and val itself is stored, so Load must fill the
        // instance it is called on.
        val.Load(child);
        res.Add(val);
      }

      return res;
    }

    /// <summary>
    /// Same as the single-level form, applied to the children of the first parentName child only.
    /// </summary>
    public static List<T> LoadNodeList<T>(this XmlNode node, string parentName, string name, Func<int, T> factory) where T : XmlNodeLoadable<T>
    {
        var res = new List<T>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name != parentName)
                continue;

            foreach (XmlNode child_of_child in child.ChildNodes)
            {
                if (child_of_child.Name != name)
                    continue;

                var val = factory(res.Count);
                if (val == null)
                    continue;

                val.Load(child_of_child);
                res.Add(val);
            }
            break;
        }
        return res;
    }

    /// <summary>
    /// Lets factory build each item straight from its node. A null result is dropped; for value
    /// types the check always passes.
    /// </summary>
    public static List<T> LoadNodeRawList<T>(XmlNode node, string name, Func<XmlNode, T> factory)
    {
      var res = new List<T>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name != name)
          continue;

        var val = factory(child);
        if (val != null)
          res.Add(val);
      }

      return res;
    }

    /// <summary>
    /// Only the first parentName child is read, because of the break after its inner loop.
    /// </summary>
    public static List<T> LoadNodeRawList<T>(XmlNode node, string parentName, string name, Func<XmlNode, T> factory)
    {
        var res = new List<T>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name != parentName)
                continue;

            foreach (XmlNode child_of_child in child.ChildNodes)
            {
                if (child_of_child.Name != name)
                    continue;

                var val = factory(child_of_child);
                if (val != null)
                    res.Add(val);
            }
            break;
        }

        return res;
    }

    //  ***************************************************

    public static void SaveNodeList(this XmlElement elem, string name, string attr_name, List<int> value)
    {
      // Writes one element per value, each holding the value in attribute attr_name.
      // LoadNodeList(name, attrName, def) reads it back in the same order.
      foreach (var val in value)
      {
        var item = elem.OwnerDocument.CreateElement(name);
        elem.AppendChild(item);
        AddAttrValue(item, attr_name, val);
      }
    }

    public static void SaveNodeList(XmlElement elem, string name, string attr_name, List<string> value)
    {
        foreach (var val in value)
        {
            var item = elem.OwnerDocument.CreateElement(name);
            elem.AppendChild(item);
            AddAttrValue(item, attr_name, val);
        }
    }

    /// <summary>
    /// Each item saves itself into its own new element, which is already attached to elem when Save
    /// runs.
    /// </summary>
    public static void SaveNodeList<T>(this XmlElement elem, string name, List<T> value) where T : XmlNodeSaveable<T>
    {
      foreach (var val in value)
      {
        var item = elem.OwnerDocument.CreateElement(name);
        elem.AppendChild(item);
        val.Save(item);
      }
    }

    //  ***************************************************

    public static Dictionary<string, bool> LoadNodeDict(XmlNode node, string name, bool def)
    {
      // Builds a map from the "name" attribute to the bool "value" attribute. A missing or empty
      // name throws, a bad value becomes def, and a repeated name keeps the last value.
      var res = new Dictionary<string, bool>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name != name)
          continue;

        var key = GetNotEmptyStringAttr(child, "name");
        bool val = GetAttrValue(child, "value", def);
        res[key] = val;
      }

      return res;
    }

    /// <summary>
    /// Only the first parentName child is read. Its entries follow the same name/value rules as the
    /// single-level form.
    /// </summary>
    public static Dictionary<string, bool> LoadNodeDict(XmlNode node, string parentName, string name, bool def)
    {
        var res = new Dictionary<string, bool>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name != parentName)
                continue;

            foreach (XmlNode child_of_child in child.ChildNodes)
            {
                if (child_of_child.Name != name)
                    continue;

                var key = GetNotEmptyStringAttr(child_of_child, "name");
                bool val = GetAttrValue(child_of_child, "value", def);
                res[key] = val;
            }
            break;
        }
        return res;
    }

    /// <summary>
    /// Same name/value layout as the bool version, with int values and an int default.
    /// </summary>
    public static Dictionary<string, int> LoadNodeDict(XmlNode node, string name, int def)
    {
      var res = new Dictionary<string, int>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name != name)
          continue;

        var key = GetNotEmptyStringAttr(child, "name");
        int val = GetAttrValue(child, "value", def);
        res[key] = val;
      }

      return res;
    }

    public static Dictionary<string, int> LoadNodeDict(XmlNode node, string parentName, string name, int def)
    {
        var res = new Dictionary<string, int>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name != parentName)
                continue;

            foreach (XmlNode child_of_child in child.ChildNodes)
            {
                if (child_of_child.Name != name)
                    continue;

                var key = GetNotEmptyStringAttr(child_of_child, "name");
                int val = GetAttrValue(child_of_child, "value", def);
                res[key] = val;
            }
            break;
        }
        return res;
    }

    /// <summary>
    /// Same name/value layout, with long values; this mirrors SaveNodeDict for
    /// Dictionary&lt;string, long&gt;.
    /// </summary>
    public static Dictionary<string, long> LoadNodeDict(XmlNode node, string name, long def)
    {
      var res = new Dictionary<string, long>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name != name)
          continue;

        var key = GetNotEmptyStringAttr(child, "name");
        long val = GetAttrValue(child, "value", def);
        res[key] = val;
      }

      return res;
    }

    //  ***************************************************

    public static Dictionary<string, T> LoadNodeDict<T>(this XmlNode node, string name, Func<string, T> factory) where T : XmlNodeLoadable<T>
    {
      // factory builds an instance for each key and Load fills it in place, since the result of
      // Load is not used. A duplicate key replaces the earlier entry.
      var res = new Dictionary<string, T>();
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name != name)
          continue;

        var key = GetNotEmptyStringAttr(child, "name");
        var val = factory(key);
        val.Load(child);
        res[key] = val;
      }

      return res;
    }

    /// <summary>
    /// The nested form: only children of the first parentName child are read.
    /// </summary>
    public static Dictionary<string, T> LoadNodeDict<T>(this XmlNode node, string parentName, string name, Func<string, T> factory) where T : XmlNodeLoadable<T>
    {
        var res = new Dictionary<string, T>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name != parentName)
                continue;

            foreach (XmlNode child_of_child in child.ChildNodes)
            {
                if (child_of_child.Name != name)
                    continue;

                var key = GetNotEmptyStringAttr(child_of_child, "name");
                var val = factory(key);
                val.Load(child_of_child);
                res[key] = val;
            }
            break;
        }
        return res;
    }

    /// <summary>
    /// factory also gets a running position. counter counts every matching child, including those
    /// whose key repeats an earlier one, so with a duplicate key the stored indices are not
    /// contiguous.
    /// </summary>
    public static Dictionary<string, T> LoadNodeDict<T>(XmlNode node, string parentName, string name, Func<string, int, T> factory) where T : XmlNodeLoadable<T>
    {
        int counter = 0;
        var res = new Dictionary<string, T>();

        //  Work with easiest variant !
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name != parentName)
                continue;

            foreach (XmlNode child_of_child in child.ChildNodes)
            {
                if (child_of_child.Name != name)
                    continue;

                var key = GetNotEmptyStringAttr(child_of_child, "name");
                var val = factory(key, counter++);
                val.Load(child_of_child);
                res[key] = val;
            }
            break;
        }
        return res;
    }

    //  ***************************************************

    public static void SaveNodeDict(XmlElement elem, string name, Dictionary<string, bool> value)
    {
      // Writes each pair as an element with "name" and "value" attributes, the layout LoadNodeDict
      // reads. The element order follows the dictionary's enumeration order.
      foreach (var item_value in value)
      {
        var item = elem.OwnerDocument.CreateElement(name);
        elem.AppendChild(item);
        AddAttrValue(item, "name", item_value.Key);
        AddAttrValue(item, "value", item_value.Value);
      }
    }

    public static void SaveNodeDict(XmlElement elem, string name, Dictionary<string, int> value)
    {
      foreach (var item_value in value)
      {
        var item = elem.OwnerDocument.CreateElement(name);
        elem.AppendChild(item);
        AddAttrValue(item, "name", item_value.Key);
        AddAttrValue(item, "value", item_value.Value);
      }
    }

    public static void SaveNodeDict(XmlElement elem, string name, Dictionary<string, long> value)
    {
      foreach (var item_value in value)
      {
        var item = elem.OwnerDocument.CreateElement(name);
        elem.AppendChild(item);
        AddAttrValue(item, "name", item_value.Key);
        AddAttrValue(item, "value", item_value.Value);
      }
    }

    //  ***************************************************

    public static void SaveNodeDict<T>(this XmlElement elem, string name, Dictionary<string, T> value) where T : XmlNodeSaveable<T>
    {
      foreach (var item_value in value)
      {
        var item = elem.OwnerDocument.CreateElement(name);
        elem.AppendChild(item);
        // "name" is added before Save runs, matching LoadNodeDict<T>, which takes the key from
        // that same attribute.
        AddAttrValue(item, "name", item_value.Key);
        item_value.Value.Save(item);
      }
    }

    //  ***************************************************

    //  ***************************************************

    public static XmlElement AddNewChild(XmlElement parent, string name)
    {
      // Creates an empty child element in parent's document, attaches it and returns it so the
      // caller can fill it.
      var item = parent.OwnerDocument.CreateElement(name);
      parent.AppendChild(item);
      return item;
    }

    /// <summary>
    /// Save runs before the element is attached, so during Save the element has an owner document
    /// but no parent.
    /// </summary>
    public static void SaveToNewChild<T>(XmlElement parent, string name, XmlNodeSerializable<T> node)
    {
      var item = parent.OwnerDocument.CreateElement(name);
      node.Save(item);
      parent.AppendChild(item);
    }

    /// <summary>
    /// Adds an empty marker element and returns nothing.
    /// </summary>
    public static void SaveToNewChild(XmlElement parent, string name)
    {
      var item = parent.OwnerDocument.CreateElement(name);
      parent.AppendChild(item);
    }

    /// <summary>
    /// Stores the number as element text rather than as an attribute; GetDirectNode(name, int)
    /// reads it back.
    /// </summary>
    public static void SaveToNewChild(this XmlElement parent, string name, int val)
    {
      var item = parent.OwnerDocument.CreateElement(name);
      item.InnerText = val.ToString();
      parent.AppendChild(item);
    }

    //  ***************************************************

    public static Vector2 CreateVectorFromNode(XmlNode node)
    {
      // The literal 0f selects the float overload, so "1.5" reads as 1.5; a missing or
      // unparsable coordinate becomes 0.
      var y = GetAttrValue(node, "y", 0f);
      // Missing coordinates default to 0, so a node with only x="2" gives (2, 0).
      var x = GetAttrValue(node, "x", 0f);

      return new Vector2(x, y);
    }

    /// <summary>
    /// Reads an int from the text of a direct child called name. The loop does not stop at the
    /// first match, so the last child that parses wins.
    /// </summary>
    public static int GetDirectNode(this XmlNode node, string name, int def)
    {
      var res = def;
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name == name)
        {
          try
          {
            // int.Parse uses the current culture. A failed parse is logged and keeps the earlier
            // value, so <n>5</n><n>x</n> returns 5.
            res = int.Parse(child.InnerText);
          }
          catch(Exception e)
          {
            Debug.LogError(e);
          }
        }
      }

      return res;
    }


    /// <summary>
    /// Returns the InnerText of the last direct child named name, or def when none exists. An empty
    /// child yields "", not def.
    /// </summary>
    public static string GetDirectNode(this XmlNode node, string name, string def)
    {
      var res = def;
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name == name)
        {
          try
          {
            res = child.InnerText;
          }
          catch (Exception e)
          {
            Debug.LogError(e);
          }
        }
      }

      return res;
    }

  }

  /// <summary>
  /// Implemented by types that read themselves from an XmlNode. Some callers use the returned T
  /// (LoadFromXPath) and others ignore it (LoadNodeList, LoadNodeDict), so Load should fill this
  /// instance and return it.
  /// </summary>
  public interface XmlNodeLoadable<T>
  {
    T Load(XmlNode node);
  }

  /// <summary>
  /// Implemented by types that write their content into an element already created for them.
  /// </summary>
  public interface XmlNodeSaveable<T>
  {
    void Save(XmlElement elem);
  }

  /// <summary>
  /// Combines both directions; SaveToNewChild takes this type.
  /// </summary>
  public interface XmlNodeSerializable<T> : XmlNodeLoadable<T>, XmlNodeSaveable<T> {}
}

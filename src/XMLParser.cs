using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//
// XMLParser.cs -
//
// This is a simple XML parser that reads element attributes by plain string scanning.
//
// Limitations :
// 1. Attribute values should be enclosed on double quotes (e.g. colour = "Red")
// 2. Spaces inside attribute values are protected with a placeholder character while parsing and restored afterwards.
//
public class XMLParser
{
    /// <summary>
    /// Spaces inside quoted values become this character before splitting on spaces, and are turned
    /// back into spaces when each attribute is read. A control character is used, so that no typed
    /// character (such as an underscore in a player name) comes back as a space.
    /// </summary>
    private const char spaceProtector = '\u001F';

    public XMLParser()
    {

    }
    //    Note: xmlstring and itemtag (e.g. "scorelist") should be set to parse properly
    public Dictionary<string, string>[] ParseString(string xmlstring, string groupname, string itemtag)
    {
        List<Dictionary<string, string>> elementlist = new List<Dictionary<string, string>>();

        // Order matters. The header and doctype are cut first so their '>' is not taken as the end
        // of the group's opening tag, and spaces are protected before the group is cut out.
        xmlstring = RemoveXMLHeaderTag(xmlstring);
        xmlstring = RemoveXMLDoctypeTag(xmlstring);
        xmlstring = ProtectValueSpaces(xmlstring);
        xmlstring = RemoveGroupTag(xmlstring, groupname);
        // Null means the group tag was not found at all. An empty array means the group was found
        // but held no items.
        if (xmlstring != null)
        {
            Dictionary<string, string> nextelement = GetElementAttributes(xmlstring, itemtag);
            while (nextelement != null)
            {
                elementlist.Add(nextelement);
                // Each item is consumed from the front, so the next lookup finds the following
                // item. An item whose "/>" comes before its start tag ends the loop.
                xmlstring = RemoveItemTag(xmlstring, itemtag);
                nextelement = GetElementAttributes(xmlstring, itemtag);
            }
            return elementlist.ToArray();
        }
        return null;
    }

    public Dictionary<string, string> GetAttributes(string xmlstring, string element)
    {
        xmlstring = ProtectValueSpaces(xmlstring);
        return GetElementAttributes(xmlstring, element);
    }

    // You can call this method, to collapse multi spaces into single spaces.
    // Note that the value (attribute's value) is additionally protected from multi space conversion.
    // If you want to protect other characters, you can modify the 'if' condition which has '"' character.
    public static string CollapseMultiSpaces(string xmlstring)
    {
        // Throws on an empty string. The first character seeds the comparison, so a leading run of
        // spaces is reduced to one.
        char previouschar = xmlstring[0];
        bool valueProtectMode = false;
        StringBuilder xmlstringbuilder = new StringBuilder();

        for (int i = 0; i < xmlstring.Length; i++)
        {
            char thischar = xmlstring[i];
            if (xmlstring[i] == '\"')
            {
                valueProtectMode = !valueProtectMode;
            }
            // A space is dropped only outside quotes and only when the last kept character was
            // also a space.
            if (valueProtectMode || thischar != ' ' || previouschar != ' ')
            {
                xmlstringbuilder.Append(thischar);
                previouschar = thischar;
            }
        }
        return xmlstringbuilder.ToString();
    }

    private Dictionary<string, string> GetElementAttributes(string xmlstring, string aElementName)
    {
        int elementindex = xmlstring.IndexOf("<" + aElementName + " ");
        // This is the first "/>" in the whole string, not the first one after the element. A
        // self-closing tag placed earlier makes the element count as not found.
        int endoftag = xmlstring.IndexOf ("/>");
        if (elementindex > -1 && endoftag > elementindex)
        {
            Dictionary<string, string> attributelist = new Dictionary<string, string>();

            // Skips '<', the element name and the following space. For "<player name=..." with
            // name "player", reading starts at index 8.
            int valuestart = elementindex + 2 + aElementName.Length;
            int valuelength = (endoftag - valuestart);
            string valuestr = xmlstring.Substring(valuestart, valuelength);
            valuestr = valuestr.Trim();
            // Values are already protected, so this splits only between attributes. A double space
            // leaves an empty piece, which fails the '=' split below.
            string[] valuestringarr = valuestr.Split(" "[0]);
            for (int i = 0; i < valuestringarr.Length; i++)
            {
                string item = valuestringarr[i];
                item = item.Replace(spaceProtector, ' ');
                if (item != "/")
                {
                    string[] keyvalueattributearr = item.Split("="[0]);
                    string key = keyvalueattributearr[0];
                    string val = keyvalueattributearr[1];
                    // Strips the surrounding quotes. "score=\"120\"" gives key "score" and value
                    // "120". A value containing '=' is cut at that '=', and a piece without '='
                    // throws.
                    attributelist[key] = val.Substring(1, val.Length - 2);
                }
            }
            return attributelist;
        }

        return null;
    }

    public static string GetGroupAttribute(string xmlstring, string groupname, string attribute)
    {
        // The search is unprotected raw text. It takes the first occurrence of the attribute after
        // the group start, even if that occurrence sits in a later element.
        int groupindex = xmlstring.IndexOf("<" + groupname);
        if (groupindex > -1)
        {
            groupindex = xmlstring.IndexOf(attribute + "=\"", groupindex);
            if (groupindex > -1)
            {
                // Moves past the attribute name, '=' and the opening quote; an empty value gives
                // an empty string.
                groupindex += attribute.Length + 2;
                int closingindex = xmlstring.IndexOf("\"", groupindex);
                if (closingindex >= groupindex)
                {
                    return xmlstring.Substring(groupindex, (closingindex - groupindex));
                }
            }
        }
        // Every failure returns an empty string rather than null.
        return string.Empty;
    }

    private static string ProtectValueSpaces(string xmlstring)
    {
        char[] charstring = xmlstring.ToCharArray();
        bool valueProtectMode = false;
        for (int i = 0; i < charstring.Length; i++)
        {
            // Each double quote toggles the mode, so only spaces between a pair of quotes are
            // replaced. An unbalanced quote protects everything after it.
            if (charstring[i] == "\""[0])
            {
                valueProtectMode = !valueProtectMode;
            }
            if (valueProtectMode && charstring[i] == ' ')
            {
                charstring[i] = spaceProtector;
            }
        }
        return new string(charstring);
    }

    private string RemoveItemTag(string xmlstring, string tagstring)
    {
        int elementindex = xmlstring.IndexOf("<" + tagstring + " ");
        int endoftagindex = xmlstring.IndexOf ("/>");
        if (elementindex > -1 && endoftagindex > elementindex)
        {
            int valuestart = (endoftagindex + 2);
            xmlstring = xmlstring.Substring(valuestart);
        }
        return xmlstring;
    }

    private string RemoveGroupTag(string xmlstring, string groupstr)
    {
        int groupindex = xmlstring.IndexOf("<" + groupstr);
        if (groupindex > -1)
        {
            int startgroupindex = xmlstring.IndexOf(">", groupindex);
            int closinggroupindex = xmlstring.IndexOf("</" + groupstr + ">");
            // With no closing tag the string is returned whole but is still not null, so items
            // outside the group can be parsed.
            if (startgroupindex > -1 && closinggroupindex > startgroupindex)
            {
                int valuestart = (startgroupindex + 1);
                int valuelength = (closinggroupindex - valuestart);
                xmlstring = xmlstring.Substring(valuestart, valuelength);
            }
            return xmlstring;
        }
        return null;
    }

    private string RemoveXMLHeaderTag(string xmlstring)
    {
        int groupindex = xmlstring.IndexOf("<?xml");
        // Only the first "?>" is considered. If it comes before "<?xml", the header is left in
        // place.
        int headingindex = xmlstring.IndexOf ("?>");
        if (groupindex > -1 && headingindex > groupindex)
        {
            int valuestart = (headingindex + 2);
            xmlstring = xmlstring.Substring(valuestart);
        }
        return xmlstring;
    }

    private string RemoveXMLDoctypeTag(string xmlstring)
    {
        int doctypeindex = xmlstring.IndexOf("<!DOCTYPE");
        int headingindex = xmlstring.IndexOf(">", Math.Max(doctypeindex, 0));
        // Cuts the doctype tag, up to its '>', and keeps the text before and after it. Input with
        // no doctype passes through unchanged.
        if (doctypeindex > -1 && headingindex > doctypeindex)
        {
            int valuestart = (headingindex + 1);
            xmlstring = xmlstring.Substring(0, doctypeindex) + xmlstring.Substring(valuestart);
        }
        return xmlstring;
    }
}

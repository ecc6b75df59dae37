// Stand-in for the game's server: reads the fields of a posted form (multipart or url-encoded);
// a file field's content is kept under the field's name (as text, or Base64 for an image) and its
// file name, which the game uses for the account key, under "FileName".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

public static class Form
{
    public static Dictionary<string, string> Read(HttpListenerRequest request)
    {
        var fields = new Dictionary<string, string>();
        var bytes = new MemoryStream();
        request.InputStream.CopyTo(bytes);
        // Latin1 keeps one char a byte, so file content survives until its part is decoded.
        string body = Encoding.Latin1.GetString(bytes.ToArray());
        string type = request.ContentType ?? string.Empty;
        int cut = type.IndexOf("boundary=", StringComparison.Ordinal);
        if (cut < 0)
        {
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }
            return fields;
        }
        string boundary = "--" + type.Substring(cut + 9).Trim('"');
        foreach (string part in body.Split(boundary))
        {
            int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string header = head < 0 ? string.Empty : Text(part.Substring(0, head));
            string name = Param(header, "name");
            if (name == null)
            {
                continue;
            }
            string value = part.Substring(head + 4);
            value = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            string file = Param(header, "filename");
            if (file != null)
            {
                fields["FileName"] = file;
            }
            fields[name] = header.Contains("image/") ? Convert.ToBase64String(Encoding.Latin1.GetBytes(value)) : Text(value);
        }
        return fields;
    }

    static string Text(string latin1)
    {
        return Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(latin1));
    }

    // A parameter of the part's Content-Disposition, quoted or not; null when absent.
    static string Param(string header, string key)
    {
        Match match = Regex.Match(header, "[; ]" + key + "=\"?([^\";\r\n]*)");
        return match.Success ? match.Groups[1].Value : null;
    }
}

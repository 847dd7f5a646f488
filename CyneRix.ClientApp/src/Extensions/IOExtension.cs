/*
 * Gets a file name from a URL by cutting off any query string, e.g. "dl/setup.exe?v=2" gives
 * "setup.exe".
 */
using System.IO;
using System.Linq;

namespace CyneRix.ClientApp.Extensions;

public static class IOExtension
{
    const char QuestionMark = '?';

    public static string GetFileNameFromUrl(this string url)
    {
        if(url.Contains(QuestionMark))
        {
            url = url.Split(QuestionMark).First();
        }
        return Path.GetFileName(url);
    }
}

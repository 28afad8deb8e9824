/*
 * Lets code under test call HttpContext.GetGlobalResourceObject without a web host. Install puts
 * an instance into HttpContext's private static factory field by reflection. That factory hands
 * out one provider per resource class, each bound to a .resx file, and GetObject reads a value
 * from that file on every call.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Web;
using System.Web.Compilation;
using System.Xml.Linq;

namespace ePEP.Tests
{
    /// <summary>
    /// Serves HttpContext.GetGlobalResourceObject outside the web host from the web app's
    /// App_GlobalResources/*.resx.
    /// </summary>
    public class ResxResources : ResourceProviderFactory, IResourceProvider
    {
        string _file;

        /// <summary>Mono reads the factory from the entry program's config: set it directly.</summary>
        public static void Install()
        {
            typeof(HttpContext).GetField("provider_factory", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new ResxResources());
        }

        public override IResourceProvider CreateGlobalResourceProvider(string classKey)
        {
            // The path is relative to the process's current directory. A classKey of
            // "Resources.Labels" reads Labels.resx, and Replace removes every "Resources." in the
            // key, not only a leading one.
            return new ResxResources { _file = Path.Combine("../../../CALTETIA/src/CALTETIA/App_GlobalResources", classKey.Replace("Resources.", "") + ".resx") };
        }

        public override IResourceProvider CreateLocalResourceProvider(string virtualPath)
        {
            throw new NotSupportedException();
        }

        public object GetObject(string resourceKey, CultureInfo culture)
        {
            // The culture argument is ignored, and a key that no data element names yields null.
            return XDocument.Load(_file).Root.Elements("data").Where(d => (string)d.Attribute("name") == resourceKey).Select(d => (string)d.Element("value")).FirstOrDefault();
        }

        public IResourceReader ResourceReader
        {
            get { throw new NotSupportedException(); }
        }
    }
}

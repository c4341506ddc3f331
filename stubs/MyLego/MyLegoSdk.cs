// Stand-in for the maker's sign-in SDK (namespaces MyLego, MyLego.Model, MyLego.OpenGL). There is no
// account service here: the SDK keeps the configuration it is given, a sign-in attempt fails and reports
// so, and the player is never signed in. Legal documents are addressed by kind and language.
using System;
using UnityEngine;

namespace MyLego
{
    public enum LegalDocument { Terms, Policy, Cookies }

    public static class LegoIdSdk
    {

        public static bool IsSignedIn => false;

        /// <summary>Fired after every sign-in attempt or sign-out with the new signed-in state.</summary>
        public static event Action<bool> OnStatusChanged;

        public static void Configure(string experience, string configurationUrl)
        {
            Debug.Log("[MyLego] configured: experience '" + experience + "', configuration " + configurationUrl);
        }

        public static void SignIn()
        {
            Debug.Log("[MyLego] sign-in is not available here; still signed out");
            if (OnStatusChanged != null) OnStatusChanged(false);
        }

        public static void SignOut()
        {
            if (OnStatusChanged != null) OnStatusChanged(false);
        }

        /// <summary>Address of a legal document, e.g. https://legal.example/en-us/terms.</summary>
        public static string LegalDocumentUrl(LegalDocument document, LEGOSDKLegalLanguages language)
        {
            string code = language.ToString().Substring(5); // "LEGO_enUS" -> "enUS"
            return "https://legal.example/" + (code.Substring(0, 2) + "-" + code.Substring(2)).ToLowerInvariant() + "/" + document.ToString().ToLowerInvariant();
        }
    }
}

namespace MyLego.Model
{
    internal static class Namespace { }
}

namespace MyLego.OpenGL
{
    internal static class Namespace { }
}

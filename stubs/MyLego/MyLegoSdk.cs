// Stand-in for the maker's sign-in SDK (namespaces MyLego, MyLego.Model, MyLego.OpenGL). There is no
// account service here: the SDK keeps the configuration it is given, any sign-in attempt succeeds and a
// sign-out signs out, for this run of the program. Legal documents are addressed by kind and language.
using System;
using UnityEngine;

namespace MyLego
{
    public enum LegalDocument { Terms, Policy, Cookies }

    public static class LegoIdSdk
    {
        static LegoIdSdk() { Engine.AfterReset += () => IsSignedIn = false; }

        public static bool IsSignedIn { get; private set; }

        /// <summary>Fired after every sign-in attempt or sign-out with the new signed-in state.</summary>
        public static event Action<bool> OnStatusChanged;

        public static void Configure(string experience, string configurationUrl)
        {
            Debug.Log("[MyLego] configured: experience '" + experience + "', configuration " + configurationUrl);
        }

        public static void SignIn()
        {
            IsSignedIn = true;
            Debug.Log("[MyLego] signed in");
            if (OnStatusChanged != null) OnStatusChanged(true);
        }

        public static void SignOut()
        {
            IsSignedIn = false;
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

/*
 * Turns a disposal pin's waste-type text into the Android drawable id used as its map marker icon.
 * Both map renderers pass the result to BitmapDescriptorFactory.FromResource when they build a
 * marker for a WasteDisposalPin, so each such pin gets either a type-specific icon or the generic
 * point logo. The lookup is one string switch with no caching and no state.
 */
using System;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Droid.Helpers
{
    /// <summary>
    /// The class has no fields, so the icon depends only on the pin's TypesText at the moment the
    /// marker is created.
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// Maps a pin's types text to a map icon drawable. Slashes are stripped first, so
        /// "glas/papier" does not equal "glaspapier" and only the underscore forms below match.
        /// Keys are lowercase, underscore-joined and in alphabetical order: "glas_papier" matches,
        /// while "papier_glas" or "Glas_papier" fall through to the default icon. Each case must
        /// name an existing drawable in Resource.Drawable. A new combination needs both a new
        /// drawable and a new case here, otherwise it shows the default icon.
        /// </summary>
        public static int DeterminePinIcon(WasteDisposalPin pin)
        {
            // TypesText must not be null; Replace on null throws NullReferenceException here.
            switch (pin.TypesText.Replace("/", String.Empty))
            {
                // Matching is exact and ordinal: "blik" matches, while "Blik" or " blik" with a
                // leading space does not and shows the point logo.
                case "blik":
                    return Resource.Drawable.blik;
                // blik combines only with glas, luiersinco and textiel in the cases below, so a
                // text such as "blik_papier" has no case and falls to the default icon.
                case "blik_glas":
                    return Resource.Drawable.blik_glas;
                case "blik_glas_luiersinco":
                    return Resource.Drawable.blik_glas_luiersinco;
                case "blik_glas_luiersinco_textiel":
                    return Resource.Drawable.blik_glas_luiersinco_textiel;
                case "blik_glas_textiel":
                    return Resource.Drawable.blik_glas_textiel;
                case "blik_luiersinco":
                    return Resource.Drawable.blik_luiersinco;
                // gft is listed only alone or together with luiersinco, papier and rest, so
                // "gft_glas" shows the point logo.
                case "gft":
                    return Resource.Drawable.gft;
                case "gft_luiersinco":
                    return Resource.Drawable.gft_luiersinco;
                case "gft_luiersinco_papier_rest":
                    return Resource.Drawable.gft_luiersinco_papier_rest;
                case "gft_luiersinco_rest":
                    return Resource.Drawable.gft_luiersinco_rest;
                case "gft_papier_rest":
                    return Resource.Drawable.gft_papier_rest;
                case "gft_rest":
                    return Resource.Drawable.gft_rest;
                // The glas group holds most of the combinations; any glas text outside this list
                // still gets the point logo, not the plain glas icon.
                case "glas":
                    return Resource.Drawable.glas;
                case "glas_luiersinco":
                    return Resource.Drawable.glas_luiersinco;
                case "glas_luiersinco_papier":
                    return Resource.Drawable.glas_luiersinco_papier;
                // pmd appears only in the combinations listed here and below. "papier_pmd",
                // "pmd_textiel" and "pmd_rest" have no case and fall through to the default.
                case "glas_luiersinco_papier_pmd":
                    return Resource.Drawable.glas_luiersinco_papier_pmd;
                case "glas_luiersinco_papier_rest":
                    return Resource.Drawable.glas_luiersinco_papier_rest;
                case "glas_luiersinco_papier_rest_textiel":
                    return Resource.Drawable.glas_luiersinco_papier_rest_textiel;
                case "glas_luiersinco_papier_textiel":
                    return Resource.Drawable.glas_luiersinco_papier_textiel;
                case "glas_luiersinco_pmd_textiel":
                    return Resource.Drawable.glas_luiersinco_pmd_textiel;
                case "glas_luiersinco_rest":
                    return Resource.Drawable.glas_luiersinco_rest;
                case "glas_luiersinco_rest_textiel":
                    return Resource.Drawable.glas_luiersinco_rest_textiel;
                case "glas_luiersinco_textiel":
                    return Resource.Drawable.glas_luiersinco_textiel;
                case "glas_papier":
                    return Resource.Drawable.glas_papier;
                case "glas_papier_pmd":
                    return Resource.Drawable.glas_papier_pmd;
                case "glas_papier_rest":
                    return Resource.Drawable.glas_papier_rest;
                case "glas_papier_rest_textiel":
                    return Resource.Drawable.glas_papier_rest_textiel;
                case "glas_papier_textiel":
                    return Resource.Drawable.glas_papier_textiel;
                case "glas_pmd_textiel":
                    return Resource.Drawable.glas_pmd_textiel;
                case "glas_rest":
                    return Resource.Drawable.glas_rest;
                case "glas_rest_textiel":
                    return Resource.Drawable.glas_rest_textiel;
                case "glas_textiel":
                    return Resource.Drawable.glas_textiel;
                // "home" is looked up the same way as the waste types and gets its own icon.
                case "home":
                    return Resource.Drawable.home;
                // luiersinco texts are matched by the whole string, so "luiersinco_papier" picks
                // its own icon rather than the plain luiersinco one.
                case "luiersinco":
                    return Resource.Drawable.luiersinco;
                case "luiersinco_papier":
                    return Resource.Drawable.luiersinco_papier;
                case "luiersinco_papier_rest":
                    return Resource.Drawable.luiersinco_papier_rest;
                case "luiersinco_papier_rest_textiel":
                    return Resource.Drawable.luiersinco_papier_rest_textiel;
                case "luiersinco_papier_textiel":
                    return Resource.Drawable.luiersinco_papier_textiel;
                case "luiersinco_pmd":
                    return Resource.Drawable.luiersinco_pmd;
                case "luiersinco_rest":
                    return Resource.Drawable.luiersinco_rest;
                case "luiersinco_rest_textiel":
                    return Resource.Drawable.luiersinco_rest_textiel;
                case "luiersinco_textiel":
                    return Resource.Drawable.luiersinco_textiel;
                case "papier":
                    return Resource.Drawable.papier;
                case "papier_rest":
                    return Resource.Drawable.papier_rest;
                case "papier_rest_textiel":
                    return Resource.Drawable.papier_rest_textiel;
                case "papier_textiel":
                    return Resource.Drawable.papier_textiel;
                // Only the bare "pmd" text gets the single pmd icon.
                case "pmd":
                    return Resource.Drawable.pmd;
                case "rest":
                    return Resource.Drawable.rest;
                case "rest_textiel":
                    return Resource.Drawable.rest_textiel;
                case "textiel":
                    return Resource.Drawable.textiel;
                // Any text not listed, including unknown combinations, gets the generic point
                // logo.
                default:
                    // Example: "textiel/gft" loses its slash and becomes "textielgft". That is not
                    // a case and is not in alphabetical order, so this line returns the point
                    // logo.
                    return Resource.Drawable.pointlogo;
            }
        }
    }
}

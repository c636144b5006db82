using UnityEngine;

namespace Drarelin
{
    public static class TranslateExtension
    {
        /// <summary>
        /// The key's term in the current language; a missing term logs a warning and gives the key.
        /// </summary>
        public static string Translate(this string key, TranslationFailDefault failDefault)
        {
            string term;
            if (LangService.instance.TryGetTerm(key, out term))
            {
                return term;
            }

            Debug.LogWarning("[LangService] missing term '" + key + "' in '" + LangService.instance.language + "'");
            return key;
        }
    }
}

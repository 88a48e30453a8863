/*
 * Declares the serializable set of language choices: English, Deutsch and System.
 */
using System;

namespace Melridor
{
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
    public enum LanguageCode { English,Deutsch,System }
}

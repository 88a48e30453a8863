/*
 * Declares two serializable enums: LogLevel ranks logging detail from None to Debug, and LogType
 * tags the kind of each log entry.
 */
using System;

namespace Melridor
{
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
    public enum LogLevel { None, Standard, Full, Debug }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
    public enum LogType { Mssge, Error, Warng, Debug }
}

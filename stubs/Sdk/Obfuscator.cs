// Stand-in for the Beebyte Obfuscator attributes (no obfuscation here).
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class SkipAttribute : Attribute
    {
    }
}

// Stand-in for the runtimes of Boo and UnityScript, which Unity ships and NuGet does not serve:
// the calls that the classes compiled from UnityScript make.
using System;
using System.Collections;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static object Coerce(object value, Type toType) =>
            value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
    }
}

namespace UnityScript.Lang
{
    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object obj) => ((IEnumerable)obj).GetEnumerator();

        // Writes a changed element back where a foreach walks value types; the elements here are
        // references, changed in place, so there is nothing to write back.
        public static void Update(IEnumerator enumerator, object newValue)
        {
        }
    }
}

/*
 * Calls a method by name through reflection, looked up only among methods declared on the static
 * type T, and returns its result.
 */
using System.Reflection;

namespace LibCore
{
    public static class Extentions
    {
        public static object InvokeMethod<T>(this T obj, string methodName, params object[] args)
        {
            var type = typeof(T);
            var method = type.GetTypeInfo().GetDeclaredMethod(methodName);
            return method.Invoke(obj, args);
        }
    }
}

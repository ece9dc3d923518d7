/*
 * Fills static delegate fields by reflection. The static constructor caches the assembly's
 * manifest module; ResolveDelegates then uses metadata tokens to find a delegate type and the
 * method that each of its fields should point to.
 */
using System;
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Runtime
{
    internal class DelegateResolver
    {
        internal static global::System.Reflection.Module _module;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResolveDelegates(int typeToken)
        {
            // typeToken plus the fixed offset must form a type token that resolves in _module;
            // otherwise ResolveType throws.
            global::System.Type type = DelegateResolver._module.ResolveType(33554432 + typeToken);
            global::System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (global::System.Reflection.FieldInfo fieldInfo in fields)
            {
                global::System.Reflection.MethodInfo delegateMethod = (global::System.Reflection.MethodInfo)DelegateResolver._module.ResolveMethod(fieldInfo.MetadataToken + 100663296);
                // The resolved type is itself the delegate type. A null target means only static
                // fields can be set, and each one is bound to the method whose token is the
                // field's own token plus the offset.
                fieldInfo.SetValue(null, global::System.Delegate.CreateDelegate(type, delegateMethod));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateResolver()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateResolver()
        {
            DelegateResolver._module = typeof(DelegateResolver).Assembly.ManifestModule;
        }
        internal delegate void ObjectCallback(object o);
    }
}

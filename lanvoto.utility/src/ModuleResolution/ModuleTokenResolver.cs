/*
 * Turns metadata tokens into runtime type and field handles for the assembly that holds this
 * class. Before any static member is used, the static constructor gets this class's Type, asks its
 * assembly for its modules and stores the first module's handle in moduleHandle. Both resolve
 * methods read that shared handle. The helper methods take and return object, casting to Assembly
 * or Module inside.
 */
using System;
using System.Runtime.CompilerServices;
namespace ModuleResolution
{
    internal class ModuleTokenResolver
    {
        /// <summary>
        /// Set once, in the static constructor, and never reassigned here.
        /// </summary>
        internal static global::System.ModuleHandle moduleHandle;

        private static object instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            // The lookup uses only this module, so the token must come from this module's
            // metadata.
            return ModuleTokenResolver.moduleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle ResolveFieldHandle(int token)
        {
            return ModuleTokenResolver.moduleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModuleTokenResolver()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModuleTokenResolver()
        {
            // Index 0 is the first module GetModules returns; an assembly always has at least its
            // manifest module.
            ModuleTokenResolver.moduleHandle = ModuleTokenResolver.GetModuleHandle(((object[])ModuleTokenResolver.GetModules(ModuleTokenResolver.GetTypeFromHandle(typeof(ModuleTokenResolver).TypeHandle).Assembly))[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsInstanceNull()
        {
            return ModuleTokenResolver.instance == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ModuleTokenResolver GetInstance()
        {
            return (ModuleTokenResolver)ModuleTokenResolver.instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static global::System.Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return global::System.Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetModules(object assembly)
        {
            return ((global::System.Reflection.Assembly)assembly).GetModules();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static global::System.ModuleHandle GetModuleHandle(object module)
        {
            return ((global::System.Reflection.Module)module).ModuleHandle;
        }
    }
}

/*
 * Resolves metadata tokens to runtime type and field handles inside the module that holds this
 * class. The static constructor runs first and stores that module's handle in CurrentModuleHandle,
 * which both resolve methods then read. It builds that handle through the small wrappers for
 * Type.GetTypeFromHandle, Assembly.GetModules and Module.ModuleHandle.
 */
using System;
using System.Reflection;
namespace RuntimeSupport
{
	internal class ModuleTokenResolver
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle ResolveTypeHandle(int token)
		{
			return ModuleTokenResolver.CurrentModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static RuntimeFieldHandle ResolveFieldHandle(int token)
		{
			return ModuleTokenResolver.CurrentModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ModuleTokenResolver()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ModuleTokenResolver()
		{
			// Takes the first module of the assembly that defines this class. In a single-module
			// assembly that is the only module.
			ModuleTokenResolver.CurrentModuleHandle = GetModuleHandle(((object[])GetModules(GetTypeFromHandle(typeof(ModuleTokenResolver).TypeHandle).Assembly))[0]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool HasNoInstance()
		{
			// True while the instance field still holds null.
			return ModuleTokenResolver.instance == null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ModuleTokenResolver GetInstance()
		{
			return (ModuleTokenResolver)ModuleTokenResolver.instance;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle o)
		{
			return Type.GetTypeFromHandle(o);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetModules(object o)
		{
			return ((Assembly)o).GetModules();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ModuleHandle GetModuleHandle(object o)
		{
			return ((Module)o).ModuleHandle;
		}

		/// <summary>
		/// Set by the static constructor, which runs before any static member is used.
		/// </summary>
		internal static ModuleHandle CurrentModuleHandle;

		private static object instance;
	}
}

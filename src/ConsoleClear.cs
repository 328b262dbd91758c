using UnityEngine;
using System.Reflection;

public static class ConsoleClear
{
	#if UNITY_EDITOR
	static Assembly assembly;
	static System.Type logEntries;
	static MethodInfo clearconsolemethod;
	#endif

	public static void Clear()
	{
		#if UNITY_EDITOR
		if (assembly == null) assembly = System.Reflection.Assembly.GetAssembly(typeof(UnityEditor.ActiveEditorTracker));
		if (logEntries == null) logEntries = assembly.GetType("UnityEditorInternal.LogEntries");
		if (clearconsolemethod == null) clearconsolemethod = logEntries.GetMethod("Clear", BindingFlags.Static | BindingFlags.Public);
		clearconsolemethod.Invoke(null, null);
		#endif
	}
}

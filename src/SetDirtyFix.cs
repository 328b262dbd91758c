using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif

public static class SetDirtyFix
{

	public static void Fix(Object o)
	{
		#if UNITY_EDITOR
		if (!Application.isPlaying)
		{
			EditorUtility.SetDirty(o);
			EditorSceneManager.MarkSceneDirty(EditorSceneManager.GetActiveScene());
		}
		#endif
	}

	public static void Fix(GameObject go)
	{
        #if UNITY_EDITOR
        if (!Application.isPlaying)
		{
			EditorUtility.SetDirty(go);
			EditorSceneManager.MarkSceneDirty(EditorSceneManager.GetActiveScene());
		}
        #endif
	}

	public static void Fix(Component comp)
	{
		#if UNITY_EDITOR
		if (!Application.isPlaying)
		{
			EditorUtility.SetDirty(comp);
			EditorSceneManager.MarkSceneDirty(EditorSceneManager.GetActiveScene());
		}
		#endif
	}
}

using System;
using System.IO;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.ProjectWindowCallback;
#endif

namespace HyperCasual
{
    public static class ScriptableObjectCreator
    {
        #region Menu

#if UNITY_EDITOR
        [MenuItem("Assets/Create/HyperCasual/ScriptableObject")]
        public static void Menu_CreateScriptableObject()
        {
            string[] selectedGuids = Selection.assetGUIDs;
            if (selectedGuids.Length == 0)
            {
                Debug.LogError($"{nameof(Menu_CreateScriptableObject)}() requires selected directory.");
                return;
            }

            string selectedPath = AssetDatabase.GUIDToAssetPath(selectedGuids[0]);

            using (var selectionDialog = new TypeSelectionDialog())
            {
                selectionDialog.Show();
                selectionDialog.OnSelect += type =>
                {
                    type = type.Replace('+', '.');
                    var endAction = ScriptableObject.CreateInstance<CreateScriptableObject>();
                    endAction.Type = type;
                    ProjectWindowUtil.StartNameEditingIfProjectWindowExists(0, endAction, Path.GetFileNameWithoutExtension(selectedPath) + '/' + type.Replace('.', '_') + ".asset", null, null);
                };
            }
        }
#endif

        #endregion

        public static T CreateAsset<T>(string directoryPath) where T : ScriptableObject
        {
            var asset = CreateInstance<T>();

            Debug.LogFormat("Creating {0} asset at {1}.", asset.name, directoryPath);

            return asset;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();

            asset.name = typeof(T).Name;

            return asset;
        }
    }
}

/*
 * A MonoBehaviour with an empty Start and a private handler that writes each string it receives to
 * the Unity console.
 */
using UnityEngine;

using ContentEngine.App;
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.References;
using ContentEngine.Core.Helpers;

namespace ContentEngine.TestConsole
{
    public class Program : MonoBehaviour
    {
        static Program instance;

        public void Start()
        {

        }

        private void Ce_SyncLog(string obj)
        {
            Debug.Log(obj);
        }
    }
}

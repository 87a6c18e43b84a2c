/*
 * Declares an abstract disposable Engine base whose Dispose does nothing, and an empty
 * UnityContentEngine class with only a constructor.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

using ContentEngine.Core.Caches;
using ContentEngine.Core.Interfaces;

namespace ContentEngine.Core
{
    public abstract class Engine : IDisposable
	{
        protected Engine()
		{
		}

        public void Dispose()
        {
            
        }
	}

    public class UnityContentEngine
    {
        public UnityContentEngine()
        {
        }
    }
}

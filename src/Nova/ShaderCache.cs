/*
 * Caches Shader.Find results by name, so each name is looked up only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nova
{
    public class ShaderCache
    {
        static public Dictionary<string, Shader> ShaderCacheDict = new Dictionary<string, Shader>();

        public static Shader GetShader(string shaderName)
        {
            if (!ShaderCacheDict.ContainsKey(shaderName))
            {
                // A null result from Shader.Find is cached too, so a missing shader is not
                // searched for again.
                Shader shader = Shader.Find(shaderName);
                ShaderCacheDict.Add(shaderName, shader);
            }
            return ShaderCacheDict[shaderName];
        }
    }
}

// Stand-in for Fungus (the flowchart library): variables held by a Flowchart, and blocks whose command list
// stands as a UnityEvent run when the block executes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        T Get<T>(string key) => variables.TryGetValue(key, out object value) ? (T)value : default;

        public string GetStringVariable(string key) => Get<string>(key) ?? "";
        public void SetStringVariable(string key, string value) => variables[key] = value;
        public float GetFloatVariable(string key) => Get<float>(key);
        public void SetFloatVariable(string key, float value) => variables[key] = value;
        public int GetIntegerVariable(string key) => Get<int>(key);
        public void SetIntegerVariable(string key, int value) => variables[key] = value;

        public bool ExecuteBlock(Block block)
        {
            block.CommandList.Invoke();
            return true;
        }
    }

    [RequireComponent(typeof(Flowchart))]
    public class Block : MonoBehaviour
    {
        public UnityEvent CommandList;
    }

    [System.Serializable]
    public struct BlockReference
    {
        public Block block;

        /// <summary>Runs its block; nothing without one.</summary>
        public void Execute()
        {
            if (block != null) { block.GetComponent<Flowchart>().ExecuteBlock(block); }
        }
    }

    public class Writer : MonoBehaviour
    {
        public float writingSpeed = 60;
        public void SetWriterSpeed(int writingSpeed) => this.writingSpeed = writingSpeed;
    }
}

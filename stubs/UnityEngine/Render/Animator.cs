// Stand-in for the game engine: Animator (no controller runs: parameters keep the values set and the
// current state is the one last played).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo {
        public int nameHash { get; internal set; }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        int stateHash;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;

        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(int stateNameHash) => stateHash = stateNameHash;
        public void Play(int stateNameHash, int layer, float normalizedTime) => stateHash = stateNameHash;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = stateHash };

        // A stable 32-bit FNV-1a hash of the name's UTF-8 bytes.
        public static int StringToHash(string name) {
            uint h = 2166136261;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) h = (h ^ b) * 16777619;
            return (int)h;
        }
    }
}

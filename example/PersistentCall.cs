using UnityEngine;
using UnityEngine.UI;

namespace Delusion.Example
{
    // A Button's inspector-set call to a method on its own object, by name: Instantiate copies it, as a persistent call.
    public class PersistentCall : MonoBehaviour
    {
        public string method;

        void Awake() => GetComponent<Button>().onClick.AddListener(() => SendMessage(method));
    }
}

/*
 * Keeps its game object alive across scene loads by marking it persistent in Awake.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Utils/ExceptionManager")]
    public class ExceptionManager : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}

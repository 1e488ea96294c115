// Stand-in for Tenjin's BaseTenjin: the attribution SDK's component, started with an API key (and shared secret).
using UnityEngine;

public abstract class BaseTenjin : MonoBehaviour
{
    public abstract void Init(string apiKey);

    public abstract void Init(string apiKey, string sharedSecret);
}

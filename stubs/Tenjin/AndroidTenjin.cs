// Stand-in for Tenjin's AndroidTenjin: records the key and secret once; later Init calls on the same component do nothing.
using UnityEngine;

public class AndroidTenjin : BaseTenjin
{
    bool initialized;

    public override void Init(string apiKey)
    {
        Init(apiKey, null);
    }

    public override void Init(string apiKey, string sharedSecret)
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        ApiKey = apiKey;
        SharedSecret = sharedSecret;
        Host.Print("[tenjin] init " + apiKey + (sharedSecret != null ? " with secret" : ""));
    }
}

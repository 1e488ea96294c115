// Stand-in for Tenjin's AndroidTenjin: each Init prints the key (and whether a secret came with it).
using UnityEngine;

public class AndroidTenjin : BaseTenjin
{
    public override void Init(string apiKey)
    {
        Init(apiKey, null);
    }

    public override void Init(string apiKey, string sharedSecret)
    {
        Host.Print("[tenjin] init " + apiKey + (sharedSecret != null ? " with secret" : ""));
    }
}

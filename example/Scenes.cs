// The two scenes the game loads, as Unity's scene files would hold them: the LoadingScene (splash
// image and loading text) and the MainScene (the world's objects, then the UI, then the world fields
// that point at UI objects).
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("LoadingScene", BuildLoadingScene);
        Host.RegisterScene("MainScene", BuildMainScene);
    }

    public static void BuildLoadingScene()
    {
        GameObject camera = Kit.Go("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Transform canvas = Ui.Rect("Canvas", null).transform;
        Image heath = Ui.Img("Heath", canvas);
        Text loading = Ui.Txt("LoadingText", canvas, "0%", 0, -700);
        LoadingScene loader = Kit.Add<LoadingScene>("LoadingScene", canvas);
        loader.loadingText = loading;
        loader.m_Heath = heath;
    }

    public static void BuildMainScene()
    {
        MainSceneWorld.Build();
        MainSceneUi.Build();
        MainSceneWorld.Link();
    }
}

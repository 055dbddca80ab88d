/*
 * Builds the scene the scripts expect: with Engine.AutoCreate raised, it sizes a few UI objects,
 * places the search bounds, puts every manager on one object and attaches hover and drag
 * behaviours at fixed paths. The manager object stays inactive until all its components are added
 * and SecondPageManager's fields are set, so each Awake sees those fields. Load returns the UI
 * root that Player keeps for its path lookups.
 */
using TexDrawLib;
using UnityEngine;

/// <summary>
/// Does the scene file's part: the managers on one object, the components the scene would put on
/// named objects, the inspector fields the scripts read (blank placeholder art), and the few
/// sizes the layout code reads. Objects the scripts look up are made by the engine stand-in while
/// their Awake runs.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Buttons that get OnHoverButton with the shared pair of cursor textures.
    /// </summary>
    public static readonly string[] HoverButtons =
    {
        "Panel/MainPage/Middle/Tools_left/RotateRight", "Panel/MainPage/Middle/Tools_left/RotateLeft",
        "Panel/MainPage/Middle/Tools_left/lastPage", "Panel/MainPage/Middle/Tools_left/nextPage",
        "Panel/MainPage/Middle/Tools_left/Delete", "Panel/MainPage/Middle/Tools_left/amplify",
        "Panel/MainPage/Middle/Tools_left/scale", "Panel/MainPage/Middle/Tools_left/loadImageFromWX",
        "Panel/MainPage/Middle/Tools_left/Add", "Panel/MainPage/Middle/Tools_left/Open",
        "Panel/MainPage/Tools/Screen", "Panel/MainPage/Middle/SmallPanel/Scroll View/Viewport/Content/pic"
    };

    /// <summary>
    /// Menu entries that get OnHoverListItemBtn.
    /// </summary>
    public static readonly string[] HoverListItems =
    {
        "Panel/MainPage/List/FileList/bg/Open", "Panel/MainPage/List/FileList/bg/save",
        "Panel/MainPage/List/FileList/bg/PutOut", "Panel/MainPage/List/ToolList/ReRecognize",
        "Panel/MainPage/List/ToolList/Screenshot recognition", "Panel/MainPage/List/ToolList/draw",
        "Panel/MainPage/List/ToolList/find replace", "Panel/MainPage/List/ToolList/proofreading",
        "Panel/MainPage/List/ToolList/Formula recognition"
    };

    /// <summary>
    /// Loads the scene and returns the UI root.
    /// </summary>
    public static Transform Load()
    {
        // A counter rather than a flag, and lowered in finally, so it returns to its previous
        // value even when loading throws.
        Engine.AutoCreate++;
        try
        {
            Transform ui = GameObject.FindGameObjectWithTag("UI").transform;
            // Sizes that the layout code reads: the UI root at 1920 by 1080, the page image at 650
            // by 600 and the drawing toast at 1200 by 197.
            ui.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            ui.Find("Panel/MainPage/Middle/Image").GetComponent<RectTransform>().sizeDelta = new Vector2(650f, 600f);
            ui.Find("Panel/MainPage/drawToast").GetComponent<RectTransform>().sizeDelta = new Vector2(1200f, 197f);
            // The results are dropped; these lookups are made for what they bring into being while
            // AutoCreate is raised.
            ui.Find("Panel/MainPage/Middle/LeftPanel/LeftPanel/PagePanel").GetComponent<UnityEngine.UI.Image>();
            ui.Find("Panel/MainPage/Middle/LeftPanel/LeftPanel/Scroll View").GetComponent<UnityEngine.UI.ScrollRect>();
            Transform bounds = ui.Find("Panel/searchAndFormulaPanelToGetPos");
            // The four markers bound a 1200 by 600 box centred on their parent: x runs from -600
            // to 600 and y from -300 to 300.
            bounds.Find("minX").localPosition = new Vector3(-600f, 0f, 0f);
            bounds.Find("maxX").localPosition = new Vector3(600f, 0f, 0f);
            bounds.Find("minY").localPosition = new Vector3(0f, -300f, 0f);
            bounds.Find("maxY").localPosition = new Vector3(0f, 300f, 0f);
            // Made before the managers so that it can be handed to SecondPageManager ahead of its
            // Awake.
            GameObject contextMenu = new GameObject("RightMouseButtonList");

            GameObject managers = new GameObject("Managers");
            // Unity holds back each Awake until the object is activated, which happens only after
            // the fields below are set.
            managers.SetActive(false);
            managers.AddComponent<ImageManager>();
            managers.AddComponent<FirstPageManager>();
            managers.AddComponent<CountManager>();
            managers.AddComponent<LoadManager>();
            managers.AddComponent<LayoutManager>();
            managers.AddComponent<Capture>();
            managers.AddComponent<FormulaRecognize>();
            managers.AddComponent<UpdateManager>();
            SecondPageManager second = managers.AddComponent<SecondPageManager>();
            second.TutorialPanel_Images = Blanks(3);
            second.DrawTutorialPanel_Images = Blanks(3);
            second.RightMouseButtonList = contextMenu;
            managers.SetActive(true);

            // One pair of 32 by 32 cursor textures, shared by every hover button.
            Texture2D[] cursors = { new Texture2D(32, 32), new Texture2D(32, 32) };
            foreach (string path in HoverButtons)
            {
                Transform button = ui.Find(path);
                // Screen and pic have no Image child to look up.
                if (button.name != "Screen" && button.name != "pic")
                {
                    button.Find("Image");
                }
                button.gameObject.AddComponent<OnHoverButton>().mouseTextures = cursors;
            }
            foreach (string path in HoverListItems)
            {
                ui.Find(path).gameObject.AddComponent<OnHoverListItemBtn>();
            }
            ui.Find("Panel/MainPage/search/searchPanel").gameObject.AddComponent<MyDrag>();
            return ui;
        }
        finally
        {
            Engine.AutoCreate--;
        }
    }

    /// <summary>
    /// Makes count sprites, each over its own new 4 by 4 texture with the pivot at the centre.
    /// </summary>
    private static Sprite[] Blanks(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            Texture2D texture = new Texture2D(4, 4);
            sprites[i] = Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
        }
        return sprites;
    }
}

// The scene Unity would load, built in code: the coordinator with the menu and the score screens,
// and the orientation-match task window with every serialized field set before it wakes.
using BGC.Audio;
using PhotoTriggering;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the objects the scripted player reads: the menu, the score texts, the task and its gabor
/// containers.
/// </summary>
public class Scene
{
    public readonly GameModeCoordinator Coordinator;
    public readonly MenuManager Menu;
    public readonly Text MidBody, MidScores, EndTitle, EndMedal, EndScores, SessionScores;

    public readonly AlternateContrastTask Task;
    public readonly Button QuitButton;
    public readonly PhotoTriggerer PhotoTriggerer;
    public readonly Image TriggerImage;
    public readonly GameObject ExampleGaborContainer;
    public readonly RectTransform[] GaborContainers = new RectTransform[4];

    /// <summary>
    /// Local positions of the four gabor containers by index: 0 top left, 1 top right, 2 bottom
    /// left, 3 bottom right, each 400 across and 250 up or down from the centre.
    /// </summary>
    private static readonly Vector2[] containerPositions =
    {
        new Vector2(-400, 250), new Vector2(400, 250), new Vector2(-400, -250), new Vector2(400, -250)
    };

    /// <summary>
    /// Builds the scene under an inactive root, sets the serialized fields, then activates it. The
    /// task window stays hidden until the menu shows it.
    /// </summary>
    public Scene(bool photoTrigger)
    {
        GameObject root = new GameObject("Canvas");
        // In Unity, components added under an inactive object do not wake until it is activated,
        // so every field set below is already in place when they do.
        root.SetActive(false);

        Menu = Add<MenuManager>(root, "MenuManager");
        Coordinator = Add<GameModeCoordinator>(root, "GameModeCoordinator");
        var mid = Add<MidModeScoreUI>(root, "MidModeScoreUI");
        var end = Add<EndModeScoreUI>(root, "EndModeScoreUI");
        var session = Add<EndSessionScoreUI>(root, "EndSessionScoreUI");
        Set(Coordinator, "menuManager", Menu);
        Set(Coordinator, "midModeScoreUI", mid);
        Set(Coordinator, "endModeScoreUI", end);
        Set(Coordinator, "endSessionScoreUI", session);
        MidBody = AddText(mid, "bodyText");
        MidScores = AddText(mid, "scoreText");
        EndTitle = AddText(end, "titleText");
        EndMedal = AddText(end, "medalText");
        EndScores = AddText(end, "scoreText");
        SessionScores = AddText(session, "scoreText");

        Task = Add<AlternateContrastTask>(root, "AltContrastTask");
        GameObject window = Task.gameObject;
        // The window's own inactive flag keeps it inactive after the root is activated.
        window.SetActive(false);
        Set(Menu, "altContrastTask", Task);
        Set(Task, "menuManager", Menu);
        Set(Task, "feedbackPlayer", window.AddComponent<SoundPlayer>());
        Set(Task, "feedbackContainer", Child(window, "FeedbackContainer").transform);
        // The feedback prefabs are bare objects left outside the canvas, each named after the
        // field it fills.
        foreach (string prefab in new[] { "goldCoin", "silverCoin", "bronzeCoin", "xMark" })
        {
            Set(Task, prefab, new GameObject(prefab));
        }

        QuitButton = Add<Button>(window, "QuitButton");
        Set(Task, "quitButton", QuitButton);
        Set(Task, "explanationContainer", Child(window, "ExplanationContainer"));
        Set(Task, "endContainer", Child(window, "EndContainer"));
        ExampleGaborContainer = Child(window, "ExampleGaborContainer");
        Set(Task, "exampleGaborContainer", ExampleGaborContainer);
        Set(Task, "fixationCross", Child(window, "FixationCross"));
        // These texts are set only so the task has them; the scripted player does not read them.
        foreach (string text in new[] { "modeText", "exampleText", "topExplanationText", "bottomExplanationText", "leftExplanationText" })
        {
            AddText(Task, text);
        }
        for (int i = 0; i < GaborContainers.Length; i++)
        {
            // Each container is named GaborContainer0 to GaborContainer3 and placed at the
            // matching entry of containerPositions.
            GaborContainers[i] = (RectTransform)Child(window, "GaborContainer" + i).transform;
            GaborContainers[i].localPosition = containerPositions[i];
        }
        Set(Task, "gaborContainers", GaborContainers);

        TriggerImage = Add<Image>(window, "PhotoTriggerer");
        // The triggerer sits on the same object as the image it is given as its triggerImage.
        PhotoTriggerer = TriggerImage.gameObject.AddComponent<PhotoTriggerer>();
        Set(PhotoTriggerer, "triggerImage", TriggerImage);
        Set(Task, "photoTriggerer", PhotoTriggerer);

        root.SetActive(true);
        // Set once the root is active, from the PhotoTrigger setting Program passes in.
        PhotoTriggerer.SetActive(photoTrigger);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the new local position, rotation and scale instead of adjusting them
        // to hold the world position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// The component goes on a new named child, not on the parent itself.
    /// </summary>
    private static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    private static Text AddText(Component owner, string field)
    {
        // The object is named after the field, and the text is stored in that field of owner.
        Text text = Add<Text>(owner.gameObject, field);
        Set(owner, field, text);
        return text;
    }

    private static void Set(object owner, string field, object value)
    {
        // Fields are found by name, so the strings above must match the owners' field names
        // exactly, private serialized fields included.
        EngineLoop.SetField(owner, field, value);
    }
}

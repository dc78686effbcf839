/*
 * Is the base for popups that are cloned from prefabs in Resources/UI/Dialogues. Every instance
 * records itself in a static list and survives scene loads, so CloseAll can remove all of them.
 * When one opens, it scales up from half size. Destroying it takes it out of the list and runs
 * OnClose.
 */
using Assets.Code.GameLogic.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Dialogue : MonoBehaviour
{
    [SerializeField]
    protected tk2dTextMesh label;

    public static Dialogue ShowWait(string text)
    {
        var dialogue = ((GameObject) Object.Instantiate(Resources.Load("UI/Dialogues/WaitDialogue"))).GetComponent<Dialogue>();
        dialogue.label.text = text;
        return dialogue;
    }

    public static void ShowFatal(string text)
    {
        
        // Restores normal time first so the loading and the fatal dialogue run even if the game
        // was paused.
        Time.timeScale = 1f;
        
        // Loads the "Empty" scene and shows the fatal dialogue only after that load finishes.
        Assets.Code.UI.LoadingScreen.Load("Empty", () => {
            var dialogue = ((GameObject)Object.Instantiate(Resources.Load("UI/Dialogues/FatalDialogue"))).GetComponent<Dialogue>();
            dialogue.label.text = text;
        });
    }

    public static Dialogue ShowOk(string text)
    {
        var dialogue = ((GameObject) Object.Instantiate(Resources.Load("UI/Dialogues/OkDialogue"))).GetComponent<Dialogue>();
        dialogue.label.text = text;
        return dialogue;
    }

    public static Dialogue ShowServerList()
    {
        return ((GameObject) Object.Instantiate(Resources.Load("UI/Dialogues/ServerlistDialogue"))).GetComponent<Dialogue>();
    }

    public static Dialogue ShowCreateDialogue()
    {
        return ((GameObject) Object.Instantiate(Resources.Load("UI/Dialogues/ServerCreateDialogue"))).GetComponent<Dialogue>();
    }

    public static Dialogue ShowServerSettings()
    {
        return ((GameObject) Object.Instantiate(Resources.Load("UI/Dialogues/ServerSettingDialogue"))).GetComponent<Dialogue>();
    }

    /// <summary>
    /// Every live dialogue; Awake adds each one and OnDestroy removes it.
    /// </summary>
    private static System.Collections.Generic.List<Dialogue> _dialogues = new System.Collections.Generic.List<Dialogue>();
    private void Awake()
    {
        _dialogues.Add(this);
        // Keeps the dialogue through scene changes, which ShowFatal relies on when it creates its
        // dialogue during a load.
        DontDestroyOnLoad(gameObject);
    }

    public System.Action OnClose;

    protected virtual void OnDestroy()
    {
        _dialogues.Remove(this);
        if(OnClose != null) OnClose();
    }

    protected virtual void Start()
    {
        // Starts at half size and eases to full size over 0.3 s.
        transform.localScale = Vector3.one / 2;
        StartCoroutine(
            Ease._Vector3(transform.localScale, Vector3.one, 0.3f, EaseType.InOut, (vector3 => transform.localScale = vector3)));
    }

    public virtual void Close()
    {
        Destroy(gameObject);
    }

    public static void CloseAll()
    {
        // Destroy is deferred to the end of the frame, so OnDestroy removes entries only after
        // this loop finishes; the null check skips dialogues already destroyed.
        foreach (var dialogue in _dialogues)
        {
            if (dialogue != null)
            {
                Destroy(dialogue.gameObject);
            }
        }
    }
}

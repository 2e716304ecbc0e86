/*
 * A singleton component that loads frame sheets, can play the intro sequence through
 * processQueueManager, and moves the follow camera. Awake stores the static instance and builds
 * the shared FrameSheetManager. In play mode it either hands the whole intro to the queue step by
 * step, or only requests background music. Update forwards Jump presses to the queue and, in the
 * editor, resets every active CuboldBase once. FixedUpdate finds the player by name, eases
 * CameraAnchor toward cameraTarget and blends the anchor's rotation toward the target that
 * RotateCameraTo or ResetCamera set; freeCamera turns that camera work off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


[ExecuteInEditMode]
public class GameSystem : MonoBehaviour
{
    public GameObject player;
    public Transform cameraTarget;
    public GameObject CameraAnchor;
    /// <summary>
    /// Euler angles that Start copies into the current, target and reset rotations, so the camera
    /// begins at rest on this angle.
    /// </summary>
    public Vector3 cameraRotationStandard;
    private Vector3 wantedCameraOffset;
    Vector3 ActiveCameraRotation;
    public float CameraDistance;
    public bool gameActive = true;
    public bool characterInput = true;
    Vector3 cameraRotationTo;
    Vector3 activeOffset;
    float collectedCamZoom;
    float wantedYRot;


    /// <summary>
    /// Seconds elapsed in the current turn; FixedUpdate blends while this is below rotationTimeTo
    /// and snaps to the target once it is not.
    /// </summary>
    float rotTime;
    float rotationTimeTo;
    /// <summary>
    /// Holds the target from before the latest RotateCameraTo, so ResetCamera turns back one step.
    /// </summary>
    Vector3 resetRotation;

    float moveCount;
    float moveCountMax;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; if several GameSystems wake, the last Awake wins.
    /// </summary>
    static GameSystem instance;
    /// <summary>
    /// Static and shared by every instance; each Awake replaces it with a freshly loaded manager.
    /// </summary>
    static FrameSheetManager frameSheetManager;
    /// <summary>
    /// Keeps the editor reset in Update to a single pass for this component's lifetime.
    /// </summary>
    bool sheetsLoaded;




    public bool startWithIntro = false;
    public bool gamePaused = false;

    public GameObject explosionPart;

    public PauseMenue pauseMenue;

    public LifeBarController lifeBar;

    public CollectItemUI collectItemUI;

    public GroupUIController groupUI;

    public Transform deathPosition;

    public Image FadePanel;

    /// <summary>
    /// While true, FixedUpdate returns before touching the anchor or camera, so scripted moves of
    /// Camera.main are not overwritten.
    /// </summary>
    bool freeCamera = false;

    public static GameSystem Instance
    {
        get { return instance; }
    }
    public void setFreeCamera( bool b)
    {
        freeCamera = b;
    }

    /// <summary>
    /// Works only after some Awake has created frameSheetManager.
    /// </summary>
    public FrameSheet getFrameSheet(string name)
    {
        return frameSheetManager.getFrameSheet(name);
    }

    public MeshFrame GetFrameMesh(string framesheet, string frameName)
    {
        return frameSheetManager.GetFrameMesh(framesheet, frameName);
    }

    public ProcessQueueManager processQueueManager;
    public SoundSystem soundSystem;

    public GameObject introPage1;
    public GameObject introPage2;
    public GameObject introPage3;
    public GameObject ug_logo;
    public GameObject logo_1;
    public GameObject logo_2;
    public GameObject logo_3;
    public GameObject logo_4;
    public GameObject logo_5;
    public GameObject logo_6;
    public GameObject logo_7;
    public GameObject logo_8;

    public GameObject knight_1;
    public GameObject knight_2;

    public GameObject startMenue;

    IEnumerator fadeScreenIn()
    {
        yield return 0;
    }
    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor, so the frame sheet database loads
    /// there too, while the Application.isPlaying check keeps the intro to play mode.
    /// </summary>
    void Awake()
    {

        wantedYRot = 0;
        collectedCamZoom = 0;
        instance = this;
        frameSheetManager = new FrameSheetManager();
        frameSheetManager.loadDatabase();

        if (Application.isPlaying)
        {
            if(startWithIntro)
            {
                // gameActive false makes GroupAi skip its work, and freeCamera true keeps
                // FixedUpdate off the camera during the intro.
                gameActive = false;
                FadePanel.enabled = true;
                freeCamera = true;

                Camera.main.transform.position = new Vector3(0.98f, 3.44f, 3.03f);
                Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
                // Instance already refers to this object here, because instance was assigned
                // above.
                Instance.FadePanel.canvasRenderer.SetAlpha(1);
                Instance.FadePanel.gameObject.SetActive(true);

                ug_logo.SetActive(true);
                logo_1.SetActive(true);
                logo_2.SetActive(true);
                logo_3.SetActive(true);
                logo_4.SetActive(true);
                logo_5.SetActive(true);
                logo_6.SetActive(true);
                logo_7.SetActive(true);
                logo_8.SetActive(true); 

                // Each call below hands one step to processQueueManager, in the order written;
                // moving a line changes where it happens in the sequence.
                processQueueManager.Wait(2);
                processQueueManager.ChangeBackgroundMusic(4);
                processQueueManager.FadeScreenIn(3, true);
                processQueueManager.InsertText(string.Empty, "Unsere Geschichte spielt in einem gar kompaktem \nKönigreich, das von fröhlichen Cubekerlen bewohnt wird. ");
                processQueueManager.MoveObject(introPage1, new Vector3(6.342f, 3.48f, 8.12f), 1f, 1, true);
                processQueueManager.InsertText(string.Empty, "Beherrscht wird es vom fülligen König Flusenbart und \nseinem treuen, gar nie nicht ...");
                processQueueManager.InsertText(string.Empty, "... zwielichtigem Hofmagier Kastputin, der etwas für die bildhübsche Prinzessin übrig hatte.");
                processQueueManager.MoveObject(introPage2, new Vector3(6.342f, 3.48f, 8.12f), 1f, 1, true);
                processQueueManager.InsertText(string.Empty, "Doch eines Tages, als er sich wagte ihr seine Gefühle zu gestehen, lehnte sie seine Avancen rüde ab ...");
                processQueueManager.InsertText(string.Empty, "und das kleine, würfelige Herz des  Magiers zerbarst. ");
                processQueueManager.MoveObject(introPage3, new Vector3(6.342f, 3.48f, 8.12f), 1f, 1, true);
                processQueueManager.InsertText(string.Empty, "Doch Kastputin, in seinem Liebeskummer, fasste einen diabolischen Plan.");
                processQueueManager.InsertText(string.Empty, "Er würde das Tun, was Necro - Hofmagier am besten konnten:");
                processQueueManager.InsertText(string.Empty, "Das Tor zur Hölle öffnen, die Welt stürtzen und zum König der Postapokalyptischen Welt werden!");
                processQueueManager.InsertText(string.Empty, "Wie könnte sie ihm denn dann noch wiederstehen...?!", newPage:true);
                processQueueManager.MoveObject(Camera.main.gameObject, new Vector3(0.98f, 3.44f, -5.69f), 3f, 1, false);

                processQueueManager.Wait(1);
                processQueueManager.ChangeBackgroundMusic(1);
                processQueueManager.MoveObject(ug_logo, new Vector3(-0.2f, -1.1f, 8.12f), 3f, 1, true);
                processQueueManager.Wait(0.5f);
                processQueueManager.MoveObject(ug_logo, new Vector3(-0.2f, -5.1f, 8.12f), 2f, 1, false);
                processQueueManager.MoveObject(Camera.main.gameObject, new Vector3(0.98f, 14.77f, -5.69f), 3f, 1, false);

                processQueueManager.Wait(2);
                processQueueManager.MoveObject(logo_1, new Vector3(-2.92f, -2.4f, 9.84f), 2f, 1, false);
                processQueueManager.MoveObject(logo_2, new Vector3(-2.3f, -1.03f, 9.469999f), 2f, 1, false);
                processQueueManager.MoveObject(logo_3, new Vector3(-1.26f, -1f, 9.469998f), 2f, 1, false);
                processQueueManager.MoveObject(logo_4, new Vector3(-0.57f, -1.4f, 9.469997f), 2f, 1, false);
                processQueueManager.MoveObject(logo_5, new Vector3(-0.13f, -1.4f, 9.469997f), 2f, 1, false);
                processQueueManager.MoveObject(logo_6, new Vector3(0.72f, -0.91f, 9.469997f), 2f, 1, false);
                processQueueManager.MoveObject(logo_7, new Vector3(1.92f, -0.92f, 9.47f), 2f, 1, false);
                processQueueManager.MoveObject(logo_8, new Vector3(2.95f, -1.45f, 9.47f), 2f, 1, false);

                processQueueManager.Wait(2);
                processQueueManager.ActivateObject(startMenue, true);
                // Update forwards Jump presses to processQueueManager.ProcessEnterInput every
                // frame.
                processQueueManager.WaitForKey();
                processQueueManager.ActivateObject(startMenue, false);

                processQueueManager.Wait(2);

                processQueueManager.SpawnObject(explosionPart, new Vector3(4, 11, 103), new Vector3(-90, 0, 0));
                processQueueManager.MoveObject(logo_1, new Vector3(-2.92f, -2.4f, -15.84f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_2, new Vector3(-2.3f, -1.03f, -14.469999f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_3, new Vector3(-1.26f, -1f, -11.469998f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_4, new Vector3(-0.57f, -1.4f, -9.469997f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_5, new Vector3(-0.13f, -1.4f, -11.469997f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_6, new Vector3(0.72f, -0.91f, -14.469997f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_7, new Vector3(1.92f, -0.92f, -11.47f), 0.5f, 1, false);
                processQueueManager.MoveObject(logo_8, new Vector3(2.95f, -1.45f, -9.47f), 0.5f, 1, false);
                processQueueManager.Wait(2);
                processQueueManager.MoveObject(Camera.main.gameObject, new Vector3(0.98f, 9.77f, -5.69f), 2f, 1, true);

                processQueueManager.InsertText(string.Empty, "Wache1: Hoidi! Hast du das gesehen, Eckhart?! Das war kein Feuerwerk!");
                processQueueManager.InsertText(string.Empty, "Wache2: Nein, wohl eher Hexenwerk! Hol die Leute rein und schick die Wachen raus!", newPage:true);
                
                processQueueManager.ChangeBackgroundMusic(3);
                processQueueManager.startGame();

                processQueueManager.Wait(2);

                // After the intro the logos, knights and story pages are switched off, one step
                // each.
                processQueueManager.ActivateObject(logo_1,false);
                processQueueManager.ActivateObject(logo_2, false);
                processQueueManager.ActivateObject(logo_3, false);
                processQueueManager.ActivateObject(logo_4, false);
                processQueueManager.ActivateObject(logo_5, false);
                processQueueManager.ActivateObject(logo_6, false);
                processQueueManager.ActivateObject(logo_7, false);
                processQueueManager.ActivateObject(logo_8, false);
                processQueueManager.ActivateObject(ug_logo, false);
                processQueueManager.ActivateObject(knight_1, false);
                processQueueManager.ActivateObject(knight_2, false);
                processQueueManager.ActivateObject(introPage1, false);
                processQueueManager.ActivateObject(introPage2, false);
                processQueueManager.ActivateObject(introPage3, false);


            }

            else
            {
                // Without the intro only music track 3 is requested; gameActive keeps its
                // inspector value and freeCamera stays false, so the follow camera starts with the
                // first FixedUpdate.
                processQueueManager.ChangeBackgroundMusic(3); 
            }
        }
    }

    /// <summary>
    /// Clearing the static keeps Instance from pointing at a destroyed object; ObjectGen checks it
    /// for null.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        rotTime = 0;
        rotationTimeTo = 0;
        ActiveCameraRotation = cameraRotationStandard;
        cameraRotationTo = ActiveCameraRotation;
        // With reset and target equal, ResetCamera does nothing until a first RotateCameraTo.
        resetRotation = cameraRotationStandard;
        
    }

    void LateUpdate()
    {
    }

    void Update()
    {
        if (Input.GetButtonDown("Jump"))
        {
            processQueueManager.ProcessEnterInput();
        }        
        if (!Application.isPlaying)
        {
            // In the editor, on the first Update, every active object's CuboldBase gets
            // resetFromEditor.
            if (!sheetsLoaded)
            {
                sheetsLoaded = true;
                GameObject[] objects = (GameObject[]) FindObjectsOfType(typeof(GameObject));
                foreach (GameObject go in objects)
                {
                    if (go.activeInHierarchy)
                    {
                        CuboldBase p = go.GetComponent<CuboldBase>();
                        if (p != null)
                        {
                            p.resetFromEditor();
                        }
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
       
        // The player is looked up by the name "player" on each physics step until found; until
        // then no camera work happens.
        if (player == null)
        {
            GameObject go = GameObject.Find("player");

            if (go != null)
            {
                player = go;
                cameraTarget = player.transform;
            }
            else
            {
        
                return;
            }
        }
        if(freeCamera == true)
        {
            return;
        }
       
        // The anchor closes 5 × deltaTime of the remaining gap each step; with a 0.02 s step and a
        // 10-unit gap it moves 1 unit, leaving 9, so it slows as it nears the target.
        Vector3 r = CameraAnchor.transform.position;
        Vector3 v = cameraTarget.position;
        Vector3 distance = v - r;
        CameraAnchor.transform.position += distance * Time.deltaTime * 5;
     
        // Sets the camera's position relative to its parent, CameraDistance along negative z.
        Camera.main.transform.localPosition = new Vector3(0, 0, -CameraDistance);


        if (rotTime < rotationTimeTo)
        {
            rotTime += Time.deltaTime;
            float lerp = rotTime / rotationTimeTo;
            // Smoothstep easing, t² × (3 − 2t): t = 0.25 gives 0.15625, t = 0.5 gives 0.5, so the
            // turn starts and ends slowly.
            lerp = lerp * lerp * (3 - 2 * lerp);
            
            Quaternion rr = Quaternion.Lerp(Quaternion.Euler(ActiveCameraRotation), Quaternion.Euler(cameraRotationTo), lerp);
            CameraAnchor.transform.rotation = rr;
        }
        else
        {
            // Once time is up the target becomes the resting rotation; a rotationTimeTo of 0 lands
            // here at once, giving an instant turn.
            ActiveCameraRotation = cameraRotationTo;
            CameraAnchor.transform.rotation = Quaternion.Euler(ActiveCameraRotation);


        }
    }

    /// <summary>
    /// Because RotateCameraTo records the old target in resetRotation, repeated calls flip between
    /// the last two targets: after RotateCameraTo(B) from A, ResetCamera turns to A, and a second
    /// call turns back to B.
    /// </summary>
    public void ResetCamera()
    {

        Debug.Log("resetting + " + resetRotation);
        RotateCameraTo(resetRotation, 1);
    }

    /// <summary>
    /// Unity's Vector3 == compares approximately; an equal target returns early, so a running turn
    /// is not restarted and resetRotation is kept. The start angle comes from the anchor's current
    /// rotation, so a turn interrupted midway continues from where it stopped.
    /// </summary>
    public void RotateCameraTo(Vector3 rot, float timeTo)
    {
        if (cameraRotationTo == rot)
        {
            return;
        }
        resetRotation = cameraRotationTo;
        rotTime = 0;
        rotationTimeTo = timeTo;
        ActiveCameraRotation = CameraAnchor.transform.rotation.eulerAngles;
        cameraRotationTo = rot;
    }


}

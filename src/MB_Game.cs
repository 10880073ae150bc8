/*
 * Runs a sliding-grid arithmetic puzzle on a Unity UI canvas. Items sit in a row-major board
 * (index = column + row × m_width, with row 0 at the bottom). Rows or columns are dragged with
 * wraparound, and adjacent numbers whose sum or difference equals m_result, along with some
 * special item pairs, are removed and refilled from weighted random tables. Update drives a state
 * machine: Start slides in a banner, Check marks matches and steps each marked item through
 * destroy and rebirth before scanning again, Wait turns touches into drags or taps, and End and
 * Exit close the round. Shared state includes m_items, whose entries must keep m_gridIndex equal
 * to their slot, plus the current operation, the target and the per-pass pair count m_scoreX.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

#region CLASSES

public partial class MB_Game : MonoBehaviour
{
    /// <summary>
    /// Holds the canvas position of one board cell. Grid_Init fills one per slot, and the hit-test,
    /// drag and snap code read them.
    /// </summary>
    public struct MB_GameGrid
    {
        public Vector3 m_position;
    }

    /// <summary>
    /// One entry in a dragged line: the item and the position it had when the drag began.
    /// MoveItems_Touch offsets that position by the drag vector, and MoveItems_Fix uses it as the
    /// snap target of another entry.
    /// </summary>
    public struct MB_GameMoveItem
    {
        public MB_Item m_item;
        public Vector3 m_start;
    }

    /// <summary>
    /// Start maps these to board sizes. Their integer values 0, 1 and 2 also set the extra cell
    /// spacing there.
    /// </summary>
    public enum MB_GameType
    {
        MB_GameType4x4,
        MB_GameType4x5,
        MB_GameType5x5
    }

    /// <summary>
    /// Number of columns; m_heigh is the number of rows. Start overwrites both from the player's
    /// game type and keeps the Inspector values only if the type matches no case.
    /// </summary>
    public int m_width;
    public int m_heigh;
    /// <summary>
    /// Gap between cells. Start adds to it, so the value used at run time is the Inspector value
    /// plus 8, 4 or 0.
    /// </summary>
    public float m_spaceX;
    public float m_spaceY;
    /// <summary>
    /// Vertical offset added to every cell's y and to the HUD board position.
    /// </summary>
    public float m_decalY;
    /// <summary>
    /// Weight table indexed by (int)MB_ItemType, so entry i must describe item type i. It fills a
    /// new board, and Items_CheckEndGame also reuses its m_nb fields as a type counter.
    /// </summary>
    public MB_Item.RandomItem_Value[] m_randomCreation;
    /// <summary>
    /// Refill table used after number, recheck, operation and key removals.
    /// </summary>
    public MB_Item.RandomItem_Value[] m_randomDefault;
    /// <summary>
    /// Refill table used after a flame-triggered chain explosion.
    /// </summary>
    public MB_Item.RandomItem_Value[] m_randomBomb;
    /// <summary>
    /// Refill table used after a scissors cut and for both cells consumed by a joker.
    /// </summary>
    public MB_Item.RandomItem_Value[] m_randomBombC;
    /// <summary>
    /// Item size in canvas units. It sizes each item's RectTransform and, together with the
    /// spacing, gives the cell pitch used by the layout, hit-test and drag code.
    /// </summary>
    public float m_itemWidth;
    public float m_itemHeigh;
}

#endregion // CLASSES

#region FSM

public partial class MB_Game : MonoBehaviour
{
    /// <summary>
    /// Update dispatches on this value. The declared order matters, because PauseGameOverUpdate
    /// compares states with &lt; and &gt;= against End and Exit.
    /// </summary>
    public enum MB_GameState
    {
        MB_GameStateStart,
        MB_GameStateCheck,
        MB_GameStateWait,
        MB_GameStateUpdate,
        MB_GameStateEnd,
        MB_GameStateExit
    }

    /// <summary>
    /// After SetState, each state's manager starts in Init and advances through the other substates
    /// itself. Loop_A is used only by the drag phase of Wait.
    /// </summary>
    public enum MB_GameStateSub
    {
        MB_GameStateSub_Init,
        MB_GameStateSub_Loop,
        MB_GameStateSub_Loop_A,
        MB_GameStateSub_Exit
    }

    public MB_GameState m_state;
    public MB_GameStateSub m_stateSub;
    /// <summary>
    /// Seconds since the last SetState, advanced in Update. SetStateSub does not reset it.
    /// </summary>
    private float m_stateTime;
    /// <summary>
    /// Set by the pause buttons and by ManageEnd. Update itself never reads it; in this class it
    /// only decides whether the pause panel slides in.
    /// </summary>
    private bool m_pause;
    MB_TouchPhase m_touchPhase;
    MB_TouchPhase.MB_TouchPhaseWay m_touchWay;
    public Vector2 m_touchDir = Vector2.zero;
    /// <summary>
    /// Whole cells the dragged line is shifted by. It is recomputed while dragging and applied on
    /// release.
    /// </summary>
    public int m_touchDelta;
    /// <summary>
    /// Grid slot under the touch start, or -1 when no cell is within reach.
    /// </summary>
    public int m_touchIndex = -1;


    /// <summary>
    /// Resetting the substate and timer makes the new state's manager run its Init branch on the
    /// next Update. Calling it with the current state restarts that state, which ManageCheck uses
    /// to rescan after refills.
    /// </summary>
    public void SetState(MB_GameState state)
    {
        m_state = state;
        m_stateSub = MB_GameStateSub.MB_GameStateSub_Init;
        m_stateTime = 0;
    }

    /// <summary>
    /// Unlike SetState, this leaves m_stateTime running, so ManageStart's two-second hold counts
    /// from the start of the whole Start state, slide-in included.
    /// </summary>
    public void SetStateSub(MB_GameStateSub state)
    {
        m_stateSub = state;
    }

    public MB_GameState GetState()
    {
        return m_state;
    }

    public MB_GameStateSub GetStateSub()
    {
        return m_stateSub;
    }

    public bool GetPause()
    {
        return m_pause;
    }

    public void SetPause(bool val)
    {
        m_pause = val;
    }
}

#endregion // FSM

#region GRID

public partial class MB_Game : MonoBehaviour
{
    /// <summary>
    /// Cell positions, row-major with index column + row × m_width. Grid_Init puts row 0 at the
    /// lowest y.
    /// </summary>
    private MB_GameGrid[] m_grid;
    /// <summary>
    /// Board contents, in the same indexing. Every item's m_gridIndex must equal its slot;
    /// MoveItems_Exit checks this after each slide.
    /// </summary>
    private MB_Item[] m_items;
    /// <summary>
    /// Three copies of a row side by side: left clones in the first third, the real items in the
    /// middle, right clones in the last third, so a dragged row shows wraparound. m_movingItemsH
    /// does the same for a column.
    /// </summary>
    private MB_GameMoveItem[] m_movingItemsW;
    private MB_GameMoveItem[] m_movingItemsH;
    /// <summary>
    /// Points at the row or column buffer of the drag in progress. MoveItems_Init sets it, and the
    /// touch, snap and exit steps read it.
    /// </summary>
    private MB_GameMoveItem[] m_movingItems;

    /// <summary>
    /// Target value a number pair must produce, compared in Items_CheckPair_Number.
    /// </summary>
    private int m_result;

    public enum MB_GameOperation
    {
        MB_GameOperationPlus,
        MB_GameOperationMinus
    }

    private MB_GameOperation m_operation;
    private int m_score;
    /// <summary>
    /// Number pairs matched in the current check pass, turned into points by Score_Update.
    /// Items_Check and SetScore clear it.
    /// </summary>
    private int m_scoreX;

    private Text m_operationText;
    private Text m_scoreText;
    private Text m_pauseScoreText;
    private Text m_pauseHiScoreText;
    private Text m_scoreAddTextT;
    private Text m_gameOverScoreText;
    private Text m_gameOverHiScoreText;
    private Text m_loadingText;

    private GameObject m_canvas;
    private GameObject m_hudBoard;

    private GameObject m_pauseBoard;
    private GameObject m_hudPauseExitButton;
    /// <summary>
    /// Rate at which released items ease toward their snap targets in MoveItems_Fix.
    /// </summary>
    public float m_accelFix = 20.0f;

    private GameObject m_GetReady;
    private GameObject m_gameOverBoard;
    /// <summary>
    /// Depth of every grid cell. m_deltaZ is the extra depth given to wraparound clones and to
    /// items pushed past the board edge.
    /// </summary>
    public float m_decalZ = -100.0f;
    public float m_deltaZ = 150.0f;
    /// <summary>
    /// Slide speed factor for the pause and game-over panels and for the dim overlay.
    /// </summary>
    public float m_accelPause = 10;

    /// <summary>
    /// Slide speed factor for the GetReady banner.
    /// </summary>
    public float m_accelGetReady = 10;

    GameObject m_scoreAddText;

    Slider m_sliderMusic;
    Slider m_sliderSound;
    Animation m_topScore;
    RawImage m_alpha;

    /// <summary>
    /// The board size must be known before the arrays are sized. All UI lookups must come before
    /// ResetAll, which writes to the operation and score texts and to the exit button.
    /// </summary>
    public void Start()
    {
        m_touchPhase = GetComponent<MB_TouchPhase>();

        switch (MB_PersistentData.m_instance.m_player.m_gameType)
        {
            case MB_GameType.MB_GameType4x4: m_width = m_heigh = 4; break;
            case MB_GameType.MB_GameType4x5: m_width = 4; m_heigh = 5; break;
            case MB_GameType.MB_GameType5x5: m_width = m_heigh = 5; break;
            default: break;
        }

        // (2 - type) × 4 adds 8 for 4x4, 4 for 4x5 and 0 for 5x5, widening the gaps on smaller
        // boards.
        m_spaceX += (2 - (int)MB_PersistentData.m_instance.m_player.m_gameType) * 4;
        m_spaceY += (2 - (int)MB_PersistentData.m_instance.m_player.m_gameType) * 4;

        m_grid = new MB_GameGrid[m_width * m_heigh];
        m_items = new MB_Item[m_width * m_heigh];
        // Three times a line length: left clones, real items, right clones.
        m_movingItemsW = new MB_GameMoveItem[m_width * 3];
        m_movingItemsH = new MB_GameMoveItem[m_heigh * 3];

        // Objects are looked up by name. If a name is missing, Find returns null and the following
        // GetComponent call throws.
        m_canvas = GameObject.Find("Canvas_02");
        m_operationText = GameObject.Find("Operation").GetComponent<Text>();
        m_scoreText = GameObject.Find("Score").GetComponent<Text>();
        m_scoreAddText = GameObject.Find("ScoreAddText");
        m_scoreAddTextT = GameObject.Find("ScoreAddTextT").GetComponent<Text>();
        m_hudBoard = GameObject.Find("Board");
        m_pauseBoard = GameObject.Find("MenuPause");
        m_gameOverBoard = GameObject.Find("MenuGameOver");
        m_hudPauseExitButton = GameObject.Find("ButtonExit");
        m_hudPauseExitButton.SetActive(true);
        m_pauseScoreText = GameObject.Find("PauseScore").GetComponent<Text>();
        m_pauseHiScoreText = GameObject.Find("PauseScoreHi").GetComponent<Text>();
        m_gameOverScoreText = GameObject.Find("GameOverScore").GetComponent<Text>();
        m_gameOverHiScoreText = GameObject.Find("GameOverScoreHi").GetComponent<Text>();
        m_GetReady = GameObject.Find("GetReady");

        m_sliderMusic = GameObject.Find("Slider_Music").GetComponent<Slider>();
        // Slider positions mirror the stored settings: 1 for on, 0 for off.
        m_sliderMusic.value = (MB_PersistentData.m_instance.m_settings.m_sound ? 1 : 0);
        m_sliderSound = GameObject.Find("Slider_Sound").GetComponent<Slider>();
        m_sliderSound.value = (MB_PersistentData.m_instance.m_settings.m_soundFx ? 1 : 0);

        m_topScore = GameObject.Find("TopScoreIcon").GetComponent<Animation>();

        // Panels start hidden. The slide code activates them again when they sit at their start
        // positions.
        m_pauseBoard.SetActive(false);
        m_GetReady.SetActive(false);
        m_gameOverBoard.SetActive(false);
        m_scoreAddText.SetActive(false);

        // Builds the first board. Because ResetAll also counts down the ad counter, entering the
        // scene counts as one reset.
        ResetAll();

        // The board background is 0.2 cells larger than the grid each way. With 4 columns, item
        // width 100 and spacing 8, its width is 4.2 × 108 = 453.6.
        m_hudBoard.GetComponent<RectTransform>().sizeDelta = new Vector2(
            (m_width + 0.2f) * (m_itemWidth + m_spaceX), (m_heigh + 0.2f) * (m_itemHeigh + m_spaceY));

        // Shifted by the same offsets as the cells so the background stays behind them.
        m_hudBoard.GetComponent<RectTransform>().position = m_hudBoard.GetComponent<RectTransform>().position + new Vector3(0, m_decalY, m_decalZ);

        m_loadingText = GameObject.Find("Loading").GetComponent<Text>();
        m_loadingText.gameObject.SetActive(false);
        m_alpha = GameObject.Find("Alpha_Img").GetComponent<RawImage>();
        m_alpha.gameObject.SetActive(false);
    }

    // GAME SYSTEM - ITEMS ////////////////////////////////////////////////////

    public MB_Item Items_Load(MB_ItemType type, int typeSub)
    {
        // Builds the prefab name from the type, for example "Number_7" for a number with typeSub
        // 7, or "Op-" for an operation with any nonzero typeSub. It then instantiates that prefab
        // from Resources, names the object after it and parents it to the game canvas. Unknown
        // types fall back to Blank.
        string path = "Prefabs/Items_2D/";
        string name = string.Empty;
        MB_Item item;

        switch(type)
        {
            case MB_ItemType.MB_ItemTypeBlank: 
                name = "Blank"; 
            break;

            case MB_ItemType.MB_ItemTypeNumber: 
                name = "Number_"+typeSub; 
            break;

            case MB_ItemType.MB_ItemTypeOperation:
                name = "Op"+((typeSub!=0)?"-": "+");
            break;

            case MB_ItemType.MB_ItemTypeRecheck: 
                name = "Recheck"; 
            break;

            case MB_ItemType.MB_ItemTypeBomb: 
                name = "Bomb"; 
            break;

            case MB_ItemType.MB_ItemTypeFlame: 
                name = "Flame"; 
            break;

            case MB_ItemType.MB_ItemTypeScissors: 
                name = "Scissors"; 
            break;

            case MB_ItemType.MB_ItemTypeKey: 
                name = "Key"; 
            break;

            case MB_ItemType.MB_ItemTypeJoker: 
                name = "Joker";
            break;

            default: 
                name = "Blank";
            break;
        }


        item = ((GameObject)Instantiate(Resources.Load(path + name))).GetComponent<MB_Item>();
        item.name = name;
        item.transform.SetParent(m_canvas.transform);
        return item;
    }

    /// <summary>
    /// Picks the sub-value for types that have one: numbers get 1 to 9 (Random.Range's int upper
    /// bound is exclusive), operations get 0 or 1. It then places the item, stores its slot and
    /// action, and sizes it to the item size, 10 units larger for operations, recheck and joker.
    /// </summary>
    public MB_Item Items_Create_Random(MB_ItemType type, Vector3 position = new Vector3(), int gridIndex = 0, MB_ItemAction action = MB_ItemAction.MB_ItemActionNone)
    {

        int typeSub = 0;
        switch(type)
        {
            case MB_ItemType.MB_ItemTypeNumber:    typeSub = Random.Range(1, 10); break; 
            case MB_ItemType.MB_ItemTypeOperation: typeSub = Random.Range(0, 2); break;
        }
           
        MB_Item item = Items_Load(type, typeSub);

        item.transform.position = position;

        item.m_gridIndex = gridIndex;
        item.m_action = action;
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(m_itemWidth, m_itemHeigh);

        switch (type)
        {
            case MB_ItemType.MB_ItemTypeOperation:
                item.GetComponent<RectTransform>().sizeDelta += new Vector2(10, 10);
                break;

            case MB_ItemType.MB_ItemTypeRecheck:
            case MB_ItemType.MB_ItemTypeJoker:
                item.GetComponent<RectTransform>().sizeDelta += new Vector2(10, 10);
                break;
        }

        return item;
    }

    /// <summary>
    /// Destroys any current items, then fills the slots in order. Later slots are still null while
    /// earlier ones are new, so each pick's type caps count only items already placed. New items
    /// sit at the origin with slot 0 until Grid_Init places them.
    /// </summary>
    public void Items_RandomCreation()
    {
        for (int i = 0; i < m_items.Length; i++)
        {
            if (m_items[i] != null)
            {
                Destroy(m_items[i].gameObject, 0);
                m_items[i] = null;
            }
        }

        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i] = Items_RandomDefault(i, m_randomCreation);
        }
    }

    /// <summary>
    /// Weighted random pick with per-type caps, building the replacement for slot index. It writes
    /// m_nb and m_enable into the passed table, so those fields are scratch space shared by every
    /// caller of the same table.
    /// </summary>
    public MB_Item Items_RandomDefault(int index, MB_Item.RandomItem_Value[] array)
    {
        int i;
        int disabledChoice = 0;

        for (i = 0; i < array.Length; i++)
        {
            // Types with m_max 0 are never picked, and their weight is taken out of the draw
            // range.
            array[i].m_nb = 0;

            if (array[i].m_max == 0)
            {
                array[i].m_enable = false;
                disabledChoice += array[i].m_choice;
            }
            else
            {
                array[i].m_enable = true;
            }
        }

        // Counts the other items per type and disables a type once its share reaches m_max
        // percent. With 16 cells and m_max 25, the fourth other item of that type gives 4/16 =
        // 0.25 and disables it.
        for (i = 0; i < m_items.Length; i++)
        {
            if (i != index && m_items[i] != null)
            {
                int type = (int)m_items[i].m_type;

                if (array[type].m_enable == true)
                {
                    array[type].m_nb++;

                    if (((float)array[type].m_nb / m_items.Length) >= array[type].m_max / 100f)
                    {
                        array[type].m_enable = false;
                        disabledChoice += array[type].m_choice;
                    }
                }
            }
        }

        // The draw range assumes the m_choice weights total 100, minus the disabled ones. Example:
        // weights 50, 30 and 20 with the second disabled give rnd in 0..69, and rnd 55 passes the
        // first (cumulative 50) and picks the third (cumulative 70). Any leftover range matches
        // nothing.
        int rnd = Random.Range(0, 100 - disabledChoice);
        int cumulatedChoice = 0;
        MB_Item newItem = null;

        for (i = 0; i < array.Length; i++)
        {
            if (array[i].m_enable == false)
            {
                continue;
            }

            cumulatedChoice += array[i].m_choice;

            if (rnd < cumulatedChoice)
            {
                // The replacement inherits the old item's position, slot and action. The action
                // handlers rely on the inherited action to keep driving the new item through
                // rebirth, and the caller destroys the old item.
                if (m_items[index] != null)
                {
                    newItem = Items_Create_Random((MB_ItemType)i, m_items[index].transform.position, m_items[index].m_gridIndex, m_items[index].m_action);
                }
                else
                {
                    newItem = Items_Create_Random((MB_ItemType)i, new Vector3(0, 0, 0), 0);
                }
                break;
            }
        }

        // When no entry is chosen, for instance when every type is disabled or the weights total
        // less than 100, a Blank is created.
        if (i == array.Length)
        {
            if (m_items[index] != null)
            {
                newItem = Items_Create_Random(MB_ItemType.MB_ItemTypeBlank, m_items[index].transform.position, m_items[index].m_gridIndex, m_items[index].m_action);
            }
            else
            {
                newItem = Items_Create_Random(MB_ItemType.MB_ItemTypeBlank, new Vector3(0, 0, 0), 0);
            }
        }
        
        return newItem;
    }

    /// <summary>
    /// Returns the slot of a random item of the given type, also counting any jailed item when jail
    /// is true, or -1 if nothing matches. It counts matches while cycling through the board until
    /// the count equals a random number below the board size, so it returns match number rnd modulo
    /// the match count. With three matches and rnd 7, counting runs 0-2, 3-5, then 6-7, returning
    /// the second match.
    /// </summary>
    public int Items_FindRandomItem(MB_ItemType type, bool jail)
    {
        int _rand = Random.Range(0, m_items.Length);
        int i = 0;
        int j = 0;
        while (true)
        {
            // A first full pass with no match ends the search instead of cycling forever.
            if (i >= m_items.Length && j == 0)
            {
                break;
            }
            else if (i >= m_items.Length)
            {
                i = 0;
            }

            if ((jail && m_items[i].m_isJailed) || m_items[i].m_type == type)
            {
                if (j == _rand)
                {
                    return i;
                }

                j++;
            }

            i++;
        }

        return -1;
    }

    /// <summary>
    /// Centres the grid on x 0, with y offset by m_decalY. With 4 columns, item width 100 and
    /// spacing 8, the centres run from -162 to 162 in steps of 108. Every m_items slot must hold an
    /// item, and each item's slot index and position are rewritten.
    /// </summary>
    public void Grid_Init()
    {
        float _width = (m_width - 1) * (m_itemWidth + m_spaceX);
        float _heigh = (m_heigh - 1) * (m_itemHeigh + m_spaceY);
        float _x;
        float _y = -_heigh / 2;

        int index;

        for (int i = 0; i < m_heigh; i++)
        {
            _x = -_width / 2;

            for (int j = 0; j < m_width; j++)
            {
                index = j + i * m_width;
                m_grid[index].m_position = new Vector3(_x, _y + m_decalY, m_decalZ);
                m_items[index].m_gridIndex = index;
                m_items[index].transform.SetParent(m_canvas.transform);
                m_items[index].transform.position = m_grid[index].m_position;
                _x += m_itemWidth + m_spaceX;
            }

            _y += m_itemHeigh + m_spaceY;
        }
    }

    public MB_GameGrid[] GetGrid()
    {
        return m_grid;
    }

    /// <summary>
    /// Also clears m_scoreX, so the call from Score_Update consumes the pair count it scored.
    /// </summary>
    public void SetScore(int val)
    {
        m_score = val;
        m_scoreX = 0;
        m_scoreText.text = "" + m_score;
    }

    /// <summary>
    /// Starts a new round: fresh board, Start state with the GetReady banner, Plus operation, new
    /// target, unpaused, zero score.
    /// </summary>
    public void ResetAll()
    {
        Items_RandomCreation();
        Grid_Init();

        SetState(MB_GameState.MB_GameStateStart);
        // Fixes the operation to Plus before ResetResult, which rolls the target for the current
        // operation.
        ResetOperation(0);
        ResetResult();
        m_pause = false;
        SetScore(0);
        m_hudPauseExitButton.SetActive(true);

        // Every reset counts down the shared ad counter. At zero it refills the counter from
        // m_adsMax and shows an ad.
        MB_PersistentData.m_instance.m_adsNb--;
        if (MB_PersistentData.m_instance.m_adsNb <= 0)
        {
            MB_PersistentData.m_instance.m_adsNb = MB_PersistentData.m_instance.m_adsMax;
            MB_PersistentData.m_instance.ShowAd();
        }
    }

    /// <summary>
    /// 0 maps to Plus and 1 to Minus. In every caller here, ResetResult then replaces this text
    /// with the full equation.
    /// </summary>
    public void ResetOperation(int typeSub)
    {
        m_operation = (MB_GameOperation)typeSub;
        switch (m_operation)
        {
            case MB_GameOperation.MB_GameOperationPlus: m_operationText.text = "+"; break;
            case MB_GameOperation.MB_GameOperationMinus: m_operationText.text = "-"; break;
        }
    }

    public void ResetOperation()
    {
        ResetOperation(Random.Range(0, 2));
    }

    /// <summary>
    /// Plus targets run from 2 to 18, the sums of two numbers 1 to 9, and are re-rolled until they
    /// differ from the previous target. Minus targets run from -8 to 8, the possible differences,
    /// and may repeat. The text reads like ". + .  =  12".
    /// </summary>
    public void ResetResult()
    {
        int result;

        switch (m_operation)
        {
            case MB_GameOperation.MB_GameOperationPlus:
                do
                {
                    result = Random.Range(2, 19);
                }
                while (result == m_result);

                m_result = result;
                break;

            case MB_GameOperation.MB_GameOperationMinus:
                m_result = Random.Range(-8, 9);
                break;
        }

        m_operationText.text = ". " +
        ((m_operation == MB_GameOperation.MB_GameOperationPlus) ? "+" : "-") +
        " .  =  " + m_result;
    }

    /// <summary>
    /// Acts only while waiting for input: it rolls a new operation and target, jails one random
    /// free non-blank item, and rescans the board.
    /// </summary>
    public void OnResetCheck()
    {
        if (m_state == MB_GameState.MB_GameStateWait)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_03);
            ResetOperation();
            ResetResult();
            Items_Jail_Random();
            SetState(MB_GameState.MB_GameStateCheck);
        }
    }

    public void OnResetAll()
    {
        MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Button_01);
        ResetAll();
    }

    /// <summary>
    /// Ignored while the GetReady banner is running.
    /// </summary>
    public void OnPauseOn()
    {
        if (m_state != MB_GameState.MB_GameStateStart)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Button_01);
            m_pause = true;
        }
    }

    public void OnPauseOff()
    {
        MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Button_03);
        m_pause = false;
    }

    /// <summary>
    /// Starts the fade and enters Exit. ManageExit loads the menu scene once the fade's GetWay() is
    /// false.
    /// </summary>
    public void OnButtonMenu()
    {
        MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Button_02);
        m_loadingText.gameObject.SetActive(true);
        MB_PersistentData.m_instance.SetGameFade();
        SetState(MB_GameState.MB_GameStateExit);
    }

    /// <summary>
    /// A slider value of exactly 0 turns music off; any other value turns it on. The setting is
    /// saved and applied at once.
    /// </summary>
    public void OnButtonMusic()
    {
        MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Button_03);
        MB_PersistentData.m_instance.m_settings.m_sound = (m_sliderMusic.value == 0) ? false : true;
        MB_PersistentData.m_instance.SavePrefs();
        MB_PersistentData.m_instance.EnableMusic(MB_PersistentData.m_instance.m_settings.m_sound);
    }

    /// <summary>
    /// Same mapping for sound effects. The setting is saved, but nothing else is called here.
    /// </summary>
    public void OnButtonSound()
    {
        MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Button_03);
        MB_PersistentData.m_instance.m_settings.m_soundFx = (m_sliderSound.value == 0) ? false : true;
        MB_PersistentData.m_instance.SavePrefs();
    }

    public void OnButtonVibration()
    {
        MB_PersistentData.m_instance.ChangeVibration();
    }

    public void OnButtonLaugh()
    {
        MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_07);
    }

    /// <summary>
    /// Jails one random item that is neither blank nor already jailed, using the same cyclic count
    /// as Items_FindRandomItem. With no such item it does nothing.
    /// </summary>
    public void Items_Jail_Random()
    {
        int _rand = Random.Range(0, m_items.Length);
        int i = 0;
        int j = 0;
        while (true)
        {
            if (i >= m_items.Length && j == 0)
            {
                break;
            }
            else if (i >= m_items.Length)
            {
                i = 0;
            }

            if (!m_items[i].GetJailed() && m_items[i].m_type != MB_ItemType.MB_ItemTypeBlank)
            {
                if (j == _rand)
                {
                    m_items[i].SetJailed(true);
                    break;
                }

                j++;
            }

            i++;
        }
    }

    /// <summary>
    /// Returns the closest cell whose centre lies within half a horizontal pitch of the point, or
    /// -1. The limit is the squared pitch over four, so pitch 108 gives radius 54, compared as
    /// 2916. The reference starts 10% above that limit so the first hit always passes, then shrinks
    /// to keep the nearest. Only x and y are compared, and the horizontal pitch is used on both
    /// axes.
    /// </summary>
    public int Grid_GetItemFromPosition(Vector2 position)
    {
        int index = -1;
        float _distance;
        float _distanceMax = ((m_itemWidth + m_spaceX) * (m_itemWidth + m_spaceX)) / 4;
        float _distanceRef = _distanceMax * 1.1f;

        for (int i = 0; i < m_grid.Length; i++)
        {
            Vector2 _v1 = new Vector2(m_grid[i].m_position.x, m_grid[i].m_position.y);
            _distance = Vector2.SqrMagnitude(_v1 - position);

            if (_distance < _distanceMax
                && _distance < _distanceRef)
            {
                index = i;
                _distanceRef = _distance;
            }
        }

        return index;
    }

    /// <summary>
    /// Puts the real items of the touched row (index / m_width) or column (index % m_width) in the
    /// middle third of the line buffer. It places a clone of each one line length left or below in
    /// the first third, and right or above in the last third, both pushed back by m_deltaZ. For a
    /// 4-wide row, entries 0-3 are left clones, 4-7 the real items, 8-11 right clones.
    /// </summary>
    public void MoveItems_Init(int index, MB_TouchPhase.MB_TouchPhaseWay phase)
    {

        int i;

        Vector3 _deltaPosition;

        if (phase == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Hz)
        {
            m_movingItems = m_movingItemsW;
            _deltaPosition = new Vector3(m_width * (m_itemWidth + m_spaceX), 0, 0);

            for (i = 0; i < m_width; i++)
            {
                m_movingItems[i + m_width].m_item = m_items[(index / m_width) * m_width + i];
            }
        }
        else
        {
            m_movingItems = m_movingItemsH;
            _deltaPosition = new Vector3(0, m_heigh * (m_itemHeigh + m_spaceY), 0);

            for (i = 0; i < m_heigh; i++)
            {
                m_movingItems[i + m_heigh].m_item = m_items[i * m_width + ((index % m_width))];
            }
        }

        int j = m_movingItems.Length / 3;

        for (i = 0; i < j; i++)
        {
            m_movingItems[i].m_item = ((MB_Item)Instantiate(m_movingItems[i + j].m_item));
            m_movingItems[i].m_item.name = m_movingItems[i + j].m_item.name;
            m_movingItems[i].m_item.transform.position -= _deltaPosition;
            m_movingItems[i].m_item.transform.position += new Vector3(0, 0, m_deltaZ);

            m_movingItems[i + j * 2].m_item = ((MB_Item)Instantiate(m_movingItems[i + j].m_item));
            m_movingItems[i + j * 2].m_item.name = m_movingItems[i + j].m_item.name;
            m_movingItems[i + j * 2].m_item.transform.position += _deltaPosition;
            m_movingItems[i + j * 2].m_item.transform.position += new Vector3(0, 0, m_deltaZ);
        }

        // Start positions are recorded for all three thirds, since both MoveItems_Touch and
        // MoveItems_Fix measure from them.
        for (i = 0; i < m_movingItems.Length; i++)
        {
            m_movingItems[i].m_item.transform.SetParent(m_canvas.transform);
            m_movingItems[i].m_start = m_movingItems[i].m_item.transform.position;
        }
    }

    /// <summary>
    /// Commits a slide of delta cells. With n the line length, entries from n - delta to 2n - delta
    /// - 1 now sit over the real line; each takes the grid index cached from entry k + delta and is
    /// stored in m_items. All other entries, including real items pushed out, are destroyed. For n
    /// 4 and delta 1, entry 3 (the clone of the row's last item) takes entry 4's index, the first
    /// cell, so the row rotates one cell right.
    /// </summary>
    public void MoveItems_Exit(int delta, int index)
    {
        int i = m_movingItems.Length * 1 / 3;
        int j = m_movingItems.Length * 2 / 3;
        // Indices are cached first because, when delta is negative, the entry read at k + delta
        // was already overwritten earlier in the loop.
        int[] CachedGridIndex = new int[m_movingItems.Length];

        for (int k = 0; k < m_movingItems.Length; k++)
        {
            CachedGridIndex[k] = m_movingItems[k].m_item.m_gridIndex;
        }

        for (int k = 0; k < m_movingItems.Length; k++)
        {
            if (k >= i - delta && k < j - delta)
            {
                m_movingItems[k].m_item.m_gridIndex = CachedGridIndex[k + delta];
                m_movingItems[k].m_item.SetAlpha(1.0f);
                m_items[m_movingItems[k].m_item.m_gridIndex] = m_movingItems[k].m_item;
            }
            else
            {
                Destroy(m_movingItems[k].m_item.gameObject, 0);
            }
        }

        CachedGridIndex = null;

        // Logs if any slot's item no longer reports that slot.
        for (int k = 0; k < m_items.Length; k++)
        {
            if (m_items[k].m_gridIndex != k)
            {
                Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! HOLY SHIT");
            }
        }
    }

    /// <summary>
    /// Moves every line entry to its start position plus the drag vector. It then sets each entry's
    /// fade and depth from how far it lies outside the board along the drag axis.
    /// </summary>
    public void MoveItems_Touch(int index, MB_TouchPhase.MB_TouchPhaseWay phase, Vector2 dir)
    {
        Vector3 _deltaPosition = new Vector3(dir.x, dir.y, 0);
        float _zOffset = -20.0f;
        float _min;
        float _max;
        float _z;
        float _zRamp;
        float _halfSize;
        float _fade;

        for (int i = 0; i < m_movingItems.Length; i++)
        {
            m_movingItems[i].m_item.transform.position = m_movingItems[i].m_start + _deltaPosition;
            _fade = 0.0f;

            if (phase == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Hz)
            {
                _halfSize = m_itemWidth / 2;
                _zRamp = m_itemWidth * 0.6f;
                _min = m_grid[0].m_position.x - _halfSize;
                _max = m_grid[m_width - 1].m_position.x + _halfSize;

                // Past the first or last cell centre, alpha drops by the overshoot divided by one
                // item size. An item 50 past the last centre with width 100 gets alpha 0.5, and a
                // full item size past it is invisible.
                if (m_movingItems[i].m_item.transform.position.x < m_grid[0].m_position.x)
                {
                    _fade = Mathf.Clamp01((m_grid[0].m_position.x - m_movingItems[i].m_item.transform.position.x) / m_itemWidth);
                }
                else if (m_movingItems[i].m_item.transform.position.x > m_grid[m_width - 1].m_position.x)
                {
                    _fade = Mathf.Clamp01((m_movingItems[i].m_item.transform.position.x - m_grid[m_width - 1].m_position.x) / m_itemWidth);
                }

                // Between the board edges (cell centres ± half an item), z sits 20 in front of the
                // grid. Beyond an edge, z ramps back by up to m_deltaZ over 0.6 item sizes, so 30
                // past an edge with width 100 adds 30 / 60 = 0.5 of m_deltaZ.
                if (m_movingItems[i].m_item.transform.position.x < _min)
                {
                    _z = m_grid[0].m_position.z + _zOffset + m_deltaZ * Mathf.Clamp01((_min - m_movingItems[i].m_item.transform.position.x) / _zRamp);
                }
                else if (m_movingItems[i].m_item.transform.position.x >= _max)
                {
                    _z = m_grid[m_width - 1].m_position.z + _zOffset + m_deltaZ * Mathf.Clamp01((m_movingItems[i].m_item.transform.position.x - _max) / _zRamp);
                }
                else
                {
                    _z = m_grid[0].m_position.z + _zOffset;
                }

                m_movingItems[i].m_item.transform.position = new Vector3(m_movingItems[i].m_item.transform.position.x, m_movingItems[i].m_item.transform.position.y, _z);
            }
            else
            {
                // Vertical drags use the item height and the bottom and top rows. The last cell
                // shares the top row's y.
                _halfSize = m_itemHeigh / 2;
                _zRamp = m_itemHeigh * 0.6f;
                _min = m_grid[0].m_position.y - _halfSize;
                _max = m_grid[(m_width * m_heigh) - 1].m_position.y + _halfSize;

                if (m_movingItems[i].m_item.transform.position.y < m_grid[0].m_position.y)
                {
                    _fade = Mathf.Clamp01((m_grid[0].m_position.y - m_movingItems[i].m_item.transform.position.y) / m_itemHeigh);
                }
                else if (m_movingItems[i].m_item.transform.position.y > m_grid[(m_width * m_heigh) - 1].m_position.y)
                {
                    _fade = Mathf.Clamp01((m_movingItems[i].m_item.transform.position.y - m_grid[(m_width * m_heigh) - 1].m_position.y) / m_itemHeigh);
                }

                if (m_movingItems[i].m_item.transform.position.y < _min)
                {
                    _z = m_grid[0].m_position.z + _zOffset + m_deltaZ * Mathf.Clamp01((_min - m_movingItems[i].m_item.transform.position.y) / _zRamp);
                }
                else if (m_movingItems[i].m_item.transform.position.y >= _max)
                {
                    _z = m_grid[m_heigh - 1].m_position.z + _zOffset + m_deltaZ * Mathf.Clamp01((m_movingItems[i].m_item.transform.position.y - _max) / _zRamp);
                }
                else
                {
                    _z = m_grid[0].m_position.z + _zOffset;
                }

                m_movingItems[i].m_item.transform.position = new Vector3(m_movingItems[i].m_item.transform.position.x, m_movingItems[i].m_item.transform.position.y, _z);
            }

            m_movingItems[i].m_item.SetAlpha(1 - _fade);
        }
    }

    /// <summary>
    /// Converts the drag along its axis into whole cells, rounding half away from zero. With pitch
    /// 108, a drag of 170 gives 1.57 + 0.5, truncated to 2, and -50 gives -0.46 - 0.5, truncated
    /// toward zero to 0. ManageWait clamps the drag to n - 1 pitches, so the result stays within
    /// ±(n - 1) and MoveItems_Exit never reads past the buffer.
    /// </summary>
    public int MoveItems_DeltaGet(MB_TouchPhase.MB_TouchPhaseWay phase, Vector2 dir)
    {
        float _delta = 0;

        if (phase == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Hz)
        {
            _delta = dir.x / (m_itemWidth + m_spaceX);
        }
        else
        {
            _delta = dir.y / (m_itemHeigh + m_spaceY);
        }

        if (_delta < 0)
        {
            _delta -= 0.5f;
        }

        if (_delta > 0)
        {
            _delta += 0.5f;
        }

        return (int)_delta;
    }

    /// <summary>
    /// Eases each entry toward the start position of entry i + delta. Each frame covers max(0.02,
    /// deltaTime × m_accelFix) of the remaining distance, capped at 1, which is about 0.33 at 60
    /// fps with m_accelFix 20. Entries whose target lies outside the buffer are left alone, and
    /// MoveItems_Exit destroys them. Returns true once every moved entry has snapped.
    /// </summary>
    public bool MoveItems_Fix(int delta)
    {
        int First = m_movingItems.Length * 1 / 3;
        int Last = m_movingItems.Length * 2 / 3;

        // Clone entries get z equal to m_deltaZ as their target depth, so items coming to rest
        // there stay behind the board.
        for (int i = 0; i < m_movingItems.Length; i++)
        {
            if (i < First || i >= Last)
            {
                m_movingItems[i].m_start.z = m_deltaZ;
            }
        }

        bool _end = true;

        for (int i = 0, index = delta; i < m_movingItems.Length; i++, index++)
        {
            if (index >= 0 && index < m_movingItems.Length)
            {
                Vector3 _d = m_movingItems[index].m_start - m_movingItems[i].m_item.transform.position;

                // The snap test converts to Vector2 and so ignores z, but the snap itself copies
                // the full start position.
                if (Vector2.SqrMagnitude(_d) < 0.01f)
                {
                    m_movingItems[i].m_item.transform.position = m_movingItems[index].m_start;
                }
                else
                {
                    m_movingItems[i].m_item.transform.position += _d * Mathf.Clamp01(Mathf.Max(0.02f, Time.deltaTime * m_accelFix));
                    _end = false;
                }
            }
        }

        return _end;
    }

    /// <summary>
    /// Marks the item at index as exploding, then checks each in-bounds orthogonal neighbour whose
    /// action is still None: left unless in the first column, right unless in the last, then below
    /// and above. When the item at index is a bomb, the recursive call marks that neighbour, and a
    /// neighbour that is itself a bomb spreads the chain further. Because an item is marked before
    /// its neighbours are checked, no item is entered twice. For width 4, index 5 checks slots 4,
    /// 6, 1 and 9.
    /// </summary>
    public void Items_BombExplodesRecursive(int index)
    {
        int _indexCheck;

        m_items[index].SetAction(MB_ItemAction.MB_ItemActionBombExplodes);

        if ((index % m_width - 1) >= 0)
        {
            _indexCheck = (index - 1);
            if (m_items[_indexCheck].GetAction() == MB_ItemAction.MB_ItemActionNone)
            {
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionBombExplodes);
                if (m_items[index].m_type == MB_ItemType.MB_ItemTypeBomb)
                {
                    Items_BombExplodesRecursive(_indexCheck);
                }
            }
        }
        
        if ((index % m_width + 1) < m_width)
        {
            _indexCheck = (index + 1);
            if (m_items[_indexCheck].GetAction() == MB_ItemAction.MB_ItemActionNone)
            {
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionBombExplodes);
                if (m_items[index].m_type == MB_ItemType.MB_ItemTypeBomb)
                {
                    Items_BombExplodesRecursive(_indexCheck);
                }
            }
        }

        if ((index - m_width) >= 0)
        {
            _indexCheck = (index - m_width);
            if (m_items[_indexCheck].GetAction() == MB_ItemAction.MB_ItemActionNone)
            {
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionBombExplodes);
                if (m_items[index].m_type == MB_ItemType.MB_ItemTypeBomb)
                {
                    Items_BombExplodesRecursive(_indexCheck);
                }
            }
        }
        
        if ((index + m_width) < m_items.Length)
        {
            _indexCheck = (index + m_width);
            if (m_items[_indexCheck].GetAction() == MB_ItemAction.MB_ItemActionNone)
            {
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionBombExplodes);
                if (m_items[index].m_type == MB_ItemType.MB_ItemTypeBomb)
                {
                    Items_BombExplodesRecursive(_indexCheck);
                }
            }
        }
    }

    /// <summary>
    /// For Minus the order matters. Items_Check passes left then right for rows, and upper then
    /// lower for columns, so with target -3 a left 2 and right 5 match, but 5 then 2 does not. A
    /// match marks both items and adds one to m_scoreX.
    /// </summary>
    public bool Items_CheckPair_Number(int index1, int index2)
    {
        MB_Item _item1 = m_items[index1];
        MB_Item _item2 = m_items[index2];

        bool _valid = false;

        switch (m_operation)
        {
            case MB_GameOperation.MB_GameOperationPlus:
                _valid = (_item1.m_typeSub + _item2.m_typeSub == m_result);
                break;

            case MB_GameOperation.MB_GameOperationMinus:
                _valid = (_item1.m_typeSub - _item2.m_typeSub == m_result);
                break;
        }

        if (_valid == true)
        {
            _item1.SetAction(MB_ItemAction.MB_ItemActionNumber);
            _item2.SetAction(MB_ItemAction.MB_ItemActionNumber);
            m_scoreX++;
        }

        return _valid;
    }

    /// <summary>
    /// Swaps the indices so index1 is the bomb; Items_CheckPair guarantees one bomb and one flame
    /// or scissors. A flame starts the chain from the bomb, which also catches the flame as a
    /// neighbour. Scissors mark just the pair with the separate exploded action.
    /// </summary>
    public bool Items_CheckPair_BombFlameScissors(int index1, int index2)
    {
        if (m_items[index1].m_type != MB_ItemType.MB_ItemTypeBomb)
        {
            int _cachedIndex = index1;
            index1 = index2;
            index2 = _cachedIndex;
        }

        MB_Item _item1 = m_items[index1];
        MB_Item _item2 = m_items[index2];

        if (_item2.m_type == MB_ItemType.MB_ItemTypeFlame)
        {
            Items_BombExplodesRecursive(index1);
            return true;
        }
        else if (_item2.m_type == MB_ItemType.MB_ItemTypeScissors)
        {
            _item1.SetAction(MB_ItemAction.MB_ItemActionBombExploded);
            _item2.SetAction(MB_ItemAction.MB_ItemActionBombExploded);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Swaps the indices so _item1 is the jailed one. Both items get the JailKey action, and
    /// Items_CheckAction_JailKey later frees the jailed item and replaces the key.
    /// </summary>
    public bool Items_CheckPair_JailKey(int index1, int index2)
    {
        if (m_items[index1].GetJailed() == false)
        {
            int _cachedIndex = index1;
            index1 = index2;
            index2 = _cachedIndex;
        }

        MB_Item _item1 = m_items[index1];
        MB_Item _item2 = m_items[index2];

        _item1.SetAction(MB_ItemAction.MB_ItemActionJailKey);
        _item2.SetAction(MB_ItemAction.MB_ItemActionJailKey);

        return true;
    }

    /// <summary>
    /// Counts an item that already carries a tap-triggered action. After a tap and SetState(Check),
    /// this gives Items_Check a nonzero count, so the Check loop runs the action instead of falling
    /// back to Wait.
    /// </summary>
    public bool Items_CheckSingle(int index)
    {
        if (m_items[index].GetJailed())
        {
            return false;
        }

        return (m_items[index].GetAction() == MB_ItemAction.MB_ItemActionRecheck || 
            m_items[index].GetAction() == MB_ItemAction.MB_ItemActionOperationPlus || 
            m_items[index].GetAction() == MB_ItemAction.MB_ItemActionOperationMinus ||
            m_items[index].GetAction() == MB_ItemAction.MB_ItemActionJoker);
    }

    /// <summary>
    /// Rules, in order: an item that already has an action is never paired again, so each item
    /// joins at most one match per pass. Two jailed items never pair, and a jailed item pairs only
    /// with a key. After that, only two numbers, or a bomb with a flame or scissors in either
    /// order, can match.
    /// </summary>
    public bool Items_CheckPair(int index1, int index2)
    {
        MB_Item _item1 = m_items[index1];
        MB_Item _item2 = m_items[index2];

        if (_item1.GetAction() != MB_ItemAction.MB_ItemActionNone || _item2.GetAction() != MB_ItemAction.MB_ItemActionNone)
        {
            return false;
        }

        if (_item1.GetJailed() && _item2.GetJailed())
        {
            return false;
        }

        if ((_item1.GetJailed() && _item2.m_type == MB_ItemType.MB_ItemTypeKey)
           || (_item2.GetJailed() && _item1.m_type == MB_ItemType.MB_ItemTypeKey))
        {
            return Items_CheckPair_JailKey(index1, index2);
        }
        else if (_item1.GetJailed() || _item2.GetJailed())
        {
            return false;
        }

        if (_item1.m_type == MB_ItemType.MB_ItemTypeNumber && _item2.m_type == MB_ItemType.MB_ItemTypeNumber)
        {
            return Items_CheckPair_Number(index1, index2);
        }
        else if (((_item1.m_type == MB_ItemType.MB_ItemTypeBomb &&
                  (_item2.m_type == MB_ItemType.MB_ItemTypeFlame || _item2.m_type == MB_ItemType.MB_ItemTypeScissors)) ||
                 (_item2.m_type == MB_ItemType.MB_ItemTypeBomb &&
                 (_item1.m_type == MB_ItemType.MB_ItemTypeFlame || _item1.m_type == MB_ItemType.MB_ItemTypeScissors))))
        {
            return Items_CheckPair_BombFlameScissors(index1, index2);
        }

        return false;
    }

    /// <summary>
    /// Runs every frame while the item carries the Number action. It requests destruction, waits
    /// for DestroyDone (which nothing in this class sets), swaps in a replacement from
    /// m_randomDefault that inherits the action, then waits for RebirthDone and clears state and
    /// action.
    /// </summary>
    public bool Items_CheckAction_Number(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                // The replacement is built before the old item is destroyed, because
                // Items_RandomDefault copies the old item's position, slot and action.
                MB_Item _item = Items_RandomDefault(index, m_randomDefault);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;
                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    /// <summary>
    /// Same cycle as the number handler, except that it shows the item's m_xplode object if present
    /// and refills from m_randomBomb.
    /// </summary>
    public bool Items_CheckAction_BombExplodes(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                if (m_items[index].m_xplode != null)
                {
                    m_items[index].m_xplode.SetActive(true);
                }

                m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                MB_Item _item = Items_RandomDefault(index, m_randomBomb);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;

                // A non-blank replacement arrives jailed one time in three (Random.Range(0, 3) ==
                // 0).
                if (_item.m_type != MB_ItemType.MB_ItemTypeBlank && Random.Range(0, 3) == 0)
                {
                    _item.SetJailed(true);
                }

                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    /// <summary>
    /// Scissors outcome: shows m_xplode2 if present and refills from m_randomBombC, without
    /// jailing.
    /// </summary>
    public bool Items_CheckAction_BombExploded(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                if (m_items[index].m_xplode2 != null)
                {
                    m_items[index].m_xplode2.SetActive(true);
                }

                m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                MB_Item _item = Items_RandomDefault(index, m_randomBombC);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;

                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    /// <summary>
    /// Once the replacement's rebirth completes, a new random operation and target are rolled.
    /// </summary>
    public bool Items_CheckAction_Recheck(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                MB_Item _item = Items_RandomDefault(index, m_randomDefault);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;
                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                ResetOperation();
                ResetResult();
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    public bool Items_CheckAction_Operation(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                MB_Item _item = Items_RandomDefault(index, m_randomDefault);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;
                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                // The replacement inherited the tapped item's action, so at RebirthDone that
                // action still selects Plus (0) or Minus (1) before a new target is rolled.
                ResetOperation((m_items[index].GetAction() == MB_ItemAction.MB_ItemActionOperationPlus) ? (0) : (1));
                ResetResult();
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    /// <summary>
    /// The key, which is not jailed, goes through destroy and refill.
    /// </summary>
    public bool Items_CheckAction_JailKey(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                if (m_items[index].GetJailed() == false)
                {
                    m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                }
                else
                {
                    // The jailed item is freed in place and waits in MB_ItemStateWait until it
                    // reports WaitDone. It then keeps its value and loses its action.
                    m_items[index].SetJailed(false, false, true);
                    m_items[index].SetState(MB_ItemState.MB_ItemStateWait);
                }
                
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                MB_Item _item = Items_RandomDefault(index, m_randomDefault);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;
                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;

            case MB_ItemState.MB_ItemStateWaitDone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    /// <summary>
    /// Both the joker and the item it targeted are replaced from m_randomBombC.
    /// </summary>
    public bool Items_CheckAction_Joker(int index)
    {
        switch (m_items[index].GetState())
        {
            case MB_ItemState.MB_ItemStateNone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateDestroy);
                break;

            case MB_ItemState.MB_ItemStateDestroyDone:
                MB_Item _item = Items_RandomDefault(index, m_randomBombC);
                Destroy(m_items[index].gameObject, 0);
                m_items[index] = _item;
                m_items[index].SetState(MB_ItemState.MB_ItemStateRebirth);
                break;

            case MB_ItemState.MB_ItemStateRebirthDone:
                m_items[index].SetState(MB_ItemState.MB_ItemStateNone);
                m_items[index].SetAction(MB_ItemAction.MB_ItemActionNone);
                break;
        }

        return false;
    }

    /// <summary>
    /// Scans every cell in row-major order and returns how many cells start a match. A cell counts
    /// if it already carries a tap action, forms a pair with its right neighbour, or, failing that,
    /// forms a pair with the cell above. Right pairs are tried first, so a number that could match
    /// both ways takes the right one. m_scoreX is reset first and ends holding the number pairs
    /// found.
    /// </summary>
    public int Items_Check()
    {
        bool _valid;
        int j;
        int i;
        int _check = 0;

        m_scoreX = 0;

        for (i = 0; i < m_heigh; i++)
        {
            j = 0;
            _valid = false;

            while (j < m_width)
            {
                _valid = Items_CheckSingle(j + i * m_width);

                if (!_valid)
                {
                    if ((j + 1) < m_width)
                    {
                        _valid = Items_CheckPair(j + i * m_width, (j + 1) + i * m_width);
                    }

                    if (!_valid && (i + 1) < m_heigh)
                    {
                        _valid = Items_CheckPair(j + (i + 1) * m_width, j + i * m_width);
                    }
                }

                if (_valid == true)
                {
                    _check++;
                }

                j++;
            }
        }

        return _check;
    }

    /// <summary>
    /// Advances every item's action handler once per frame and returns true only when no item has
    /// an action left. Handlers replace m_items entries in place, and the replacements inherit the
    /// actions, so each slot stays in its handler until rebirth completes.
    /// </summary>
    public bool Items_Check_Update()
    {
        for (int i = 0; i < m_items.Length; i++)
        {
            switch (m_items[i].GetAction())
            {
                case MB_ItemAction.MB_ItemActionNumber:
                    Items_CheckAction_Number(i);
                    continue;

                case MB_ItemAction.MB_ItemActionBombExplodes:
                    Items_CheckAction_BombExplodes(i);
                    continue;

                case MB_ItemAction.MB_ItemActionBombExploded:
                    Items_CheckAction_BombExploded(i);
                    continue;

                case MB_ItemAction.MB_ItemActionRecheck:
                    Items_CheckAction_Recheck(i);
                    continue;

                case MB_ItemAction.MB_ItemActionOperationMinus:
                case MB_ItemAction.MB_ItemActionOperationPlus:
                    Items_CheckAction_Operation(i);
                    continue;

                case MB_ItemAction.MB_ItemActionJailKey:
                    Items_CheckAction_JailKey(i);
                    continue;

                case MB_ItemAction.MB_ItemActionJoker:
                    Items_CheckAction_Joker(i);
                    continue;

                default: continue;
            }
        }

        for (int i = 0; i < m_items.Length; i++)
        {
            if (m_items[i].GetAction() != MB_ItemAction.MB_ItemActionNone)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Handles a tap on m_touchIndex during Wait. Jailed items ignore taps, and only recheck,
    /// operation and joker items react. Any reaction re-enters Check, where Items_CheckSingle
    /// counts it.
    /// </summary>
    public void Items_CheckClick()
    {
        bool _valid = false;

        if (m_items[m_touchIndex].GetJailed())
        {
            return;
        }

        switch (m_items[m_touchIndex].m_type)
        {
            case MB_ItemType.MB_ItemTypeRecheck:
                m_items[m_touchIndex].SetAction(MB_ItemAction.MB_ItemActionRecheck);
                _valid = true;
                break;

            case MB_ItemType.MB_ItemTypeOperation:
                m_items[m_touchIndex].SetAction(
                    (m_items[m_touchIndex].m_typeSub == 0) ? (MB_ItemAction.MB_ItemActionOperationPlus) : (MB_ItemAction.MB_ItemActionOperationMinus));
                _valid = true;
                break;

            case MB_ItemType.MB_ItemTypeJoker:
                m_items[m_touchIndex].SetAction(MB_ItemAction.MB_ItemActionJoker);
                // A joker also marks one random blank for replacement.
                int _index = Items_FindRandomItem(MB_ItemType.MB_ItemTypeBlank, false);

                if (_index >= 0)
                {
                    m_items[_index].SetAction(MB_ItemAction.MB_ItemActionJoker);
                }
                else
                {
                    // There is no blank at this point, so the jail-inclusive search can only
                    // return a jailed item. If neither kind exists, only the joker itself acts.
                    _index = Items_FindRandomItem(MB_ItemType.MB_ItemTypeBlank, true);
                    if (_index >= 0)
                    {
                        m_items[_index].SetAction(MB_ItemAction.MB_ItemActionJoker);
                    }
                }

                _valid = true;
                break;

            default:
                break;
        }

        if (_valid == true)
        {
            SetState(MB_GameState.MB_GameStateCheck);
        }
    }

    /// <summary>
    /// Decides whether the round is over with no move left. It overwrites m_randomCreation's m_nb
    /// with counts of free items per type and counts jailed items separately. It is only called
    /// after Items_Check finds no match.
    /// </summary>
    public bool Items_CheckEndGame()
    {
        int _nbJailed = 0;
        for (int i = 0; i < m_randomCreation.Length; i++)
        {
            m_randomCreation[i].m_nb = 0;
        }

        for (int i = 0; i < m_items.Length; i++)
        {
            if (m_items[i].GetJailed() == false)
            {
                m_randomCreation[(int)m_items[i].m_type].m_nb++;
            }
            else
            {
                _nbJailed++;
            }
        }

        // Over when blanks and jailed items together fill the board, meaning every free item is
        // blank.
        if (m_randomCreation[(int)MB_ItemType.MB_ItemTypeBlank].m_nb + _nbJailed >= m_items.Length)
        {
            return true;
        }

        // A bomb keeps the game going only while a flame or scissors exists somewhere on the
        // board, adjacent or not.
        if (m_randomCreation[(int)MB_ItemType.MB_ItemTypeBomb].m_nb != 0)
        {
            if (m_randomCreation[(int)MB_ItemType.MB_ItemTypeFlame].m_nb != 0 || m_randomCreation[(int)MB_ItemType.MB_ItemTypeScissors].m_nb != 0)
            {
                return false;
            }
        }

        // Any free key keeps the game going, whether or not a jailed item exists.
        if (m_randomCreation[(int)MB_ItemType.MB_ItemTypeKey].m_nb != 0)
        {
            return false;
        }

        if (m_randomCreation[(int)MB_ItemType.MB_ItemTypeOperation].m_nb != 0 ||
            m_randomCreation[(int)MB_ItemType.MB_ItemTypeRecheck].m_nb != 0 ||
            m_randomCreation[(int)MB_ItemType.MB_ItemTypeJoker].m_nb != 0)
        {
            return false;
        }
        
        // Two or more free numbers keep the game going, whether or not any two of them reach
        // m_result.
        if (m_randomCreation[(int)MB_ItemType.MB_ItemTypeNumber].m_nb > 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Plays one sound per check pass, chosen by priority: flame chain, key, scissors, joker,
    /// operation or recheck, then numbers.
    /// </summary>
    public void Items_Check_Sound()
    {
        bool _bombExplodes = false;
        bool _operation = false;
        bool _number = false;
        bool _key = false;
        bool _joker = false;
        bool _bombExploded = false;

        for (int i = 0; i < m_items.Length; i++)
        {
            switch (m_items[i].GetAction())
            {
                case MB_ItemAction.MB_ItemActionNumber:
                    _number = true;
                    continue;

                case MB_ItemAction.MB_ItemActionBombExploded:
                    _bombExploded = true;
                    continue;

                case MB_ItemAction.MB_ItemActionBombExplodes:
                    _bombExplodes = true;
                    continue;

                case MB_ItemAction.MB_ItemActionJailKey:
                    _key = true;
                    continue;

                case MB_ItemAction.MB_ItemActionJoker:
                    _joker = true;
                    continue;

                case MB_ItemAction.MB_ItemActionOperationMinus:
                case MB_ItemAction.MB_ItemActionOperationPlus:
                case MB_ItemAction.MB_ItemActionRecheck:
                    _operation = true;
                    continue;

                default: continue;
            }
        }

        if (_bombExplodes == true)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_01);
        }
        else if (_key == true)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_02);
        }
        else if (_bombExploded == true)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_05);
        }
        else if (_joker == true)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_06);
        }
        else if (_operation == true)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_03);
        }
        else if (_number == true)
        {
            MB_PersistentData.m_instance.PlaySound(MB_PersistentData.MB_SoundType.MB_SoundType_Game_04);
        }
    }

    /// <summary>
    /// Points grow with the number of pairs in one pass: m_scoreX + 10 × (m_scoreX - 1) gives 1 for
    /// one pair, 12 for two and 23 for three. SetScore then clears m_scoreX.
    /// </summary>
    public void Score_Update()
    {
        if (m_scoreX != 0)
        {
            int _addScore = (1) * (m_scoreX) + (10 * (m_scoreX - 1));
            SetScore(m_score + _addScore);
            m_topScore.Stop();
            m_topScore.Play();
            Score_AddText(_addScore);
        }
    }

    /// <summary>
    /// Shows the floating points text and restarts its one-shot animation, even if a previous one
    /// is still playing.
    /// </summary>
    public void Score_AddText(int score)
    {
        m_scoreAddText.SetActive(true);
        m_scoreAddTextT.text = "" + score + " Pts";
        Animation t = m_scoreAddText.GetComponent<Animation>();
        t.wrapMode = WrapMode.Once;
        t.Stop();
        t.Play();
    }

    /// <summary>
    /// Slides the GetReady banner down from y 1000 to 0, holds it, then slides it back up and
    /// starts checking the board. Each frame moves at least 8 units, and more when far away: from
    /// 1000 at 60 fps with factor 10, the first step is about 167. The banner is activated only
    /// when it sits exactly at 1000, which the exit branch restores for the next round.
    /// </summary>
    public void ManageStart()
    {
        float _transposeH = 1000f;
        Vector3 _position = m_GetReady.transform.position;

        if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Init)
        {
            if (_position.y == _transposeH)
            {
                m_GetReady.SetActive(true);
            }

            _position.y += Mathf.Min(-8, (0 - _position.y) * Time.deltaTime * m_accelGetReady);

            if (_position.y <= 0)
            {
                _position.y = 0;
                SetStateSub(MB_GameStateSub.MB_GameStateSub_Loop);
            }
        }
        else if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Loop)
        {
            // m_stateTime counts from SetState(Start), so the two seconds include the slide-in.
            if (m_stateTime >= 2.0f)
            {
                SetStateSub(MB_GameStateSub.MB_GameStateSub_Exit);
            }
        }
        else
        {
            _position.y += Mathf.Max(8, (_transposeH - _position.y) * Time.deltaTime * m_accelGetReady);

            if (_position.y >= _transposeH)
            {
                _position.y = _transposeH;
                m_GetReady.transform.position = new Vector3(
                m_GetReady.transform.position.x, _transposeH, m_GetReady.transform.position.z);
                m_GetReady.SetActive(false);
                SetState(MB_GameState.MB_GameStateCheck);
            }
        }

        m_GetReady.transform.position = _position;

    }

    /// <summary>
    /// Init switches to Loop before scanning, so when matches are found the loop starts on the next
    /// frame. When none are found, SetState overrides Loop with End or Wait.
    /// </summary>
    public void ManageCheck()
    {
        if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Init)
        {
            SetStateSub(MB_GameStateSub.MB_GameStateSub_Loop);
            if (Items_Check() == 0)
            {
                if (Items_CheckEndGame())
                {
                    SetState(MB_GameState.MB_GameStateEnd);
                }
                else
                {
                    SetState(MB_GameState.MB_GameStateWait);
                }
            }
            else
            {
                // Score and sound are applied right after the scan, while m_scoreX still holds
                // this pass's pairs.
                Score_Update();
                Items_Check_Sound();
            }
        }
        else if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Loop)
        {
            // Once all actions finish, Check restarts so refilled cells are scanned for new
            // matches.
            if (Items_Check_Update() == true)
            {
                SetState(MB_GameState.MB_GameStateCheck);
            }
        }
    }

    /// <summary>
    /// Init waits each frame for a touch in the input area that lands on a cell. Loop waits for the
    /// touch helper to decide: a horizontal or vertical drag builds the line buffers, a tap goes to
    /// Items_CheckClick, and a release without either returns to Init. Loop_A follows the drag
    /// until release. The final branch then eases the items into place using the last m_touchDelta
    /// and commits the slide before rescanning.
    /// </summary>
    public void ManageWait()
    {
        if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Init)
        {
            m_touchIndex = -1;
            m_touchWay = MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_None;

            if ((m_touchPhase.m_isInputArea) == true)
            {
                m_touchIndex = Grid_GetItemFromPosition(m_touchPhase.m_startTouch);
                if (m_touchIndex >= 0)
                {
                    SetStateSub(MB_GameStateSub.MB_GameStateSub_Loop);
                }
            }
        }
        else if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Loop)
        {
            if (m_touchPhase.m_way == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Hz ||
                m_touchPhase.m_way == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Vt)
            {
                m_touchWay = m_touchPhase.m_way;
                MoveItems_Init(m_touchIndex, m_touchWay);
                SetStateSub(MB_GameStateSub.MB_GameStateSub_Loop_A);
            }
            else if (m_touchPhase.m_cliked == true)
            {
                m_touchPhase.m_cliked = false;
                Items_CheckClick();
            }
            else if (m_touchPhase.m_way == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_None)
            {
                SetStateSub(MB_GameStateSub.MB_GameStateSub_Init);
            }
        }
        else if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Loop_A)
        {
            if (m_touchPhase.m_way == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_None)
            {
                SetStateSub(MB_GameStateSub.MB_GameStateSub_Exit);
            }
            else
            {
                // The drag is clamped to n - 1 pitches along the line, which bounds m_touchDelta
                // to ±(n - 1).
                m_touchDir = Vector2.ClampMagnitude(m_touchPhase.m_directionTouch, ((m_touchWay == MB_TouchPhase.MB_TouchPhaseWay.MB_TouchPhaseWay_Hz) ? ((m_width - 1) * (m_itemWidth + m_spaceX)) : ((m_heigh - 1) * (m_itemHeigh + m_spaceY))));
                m_touchDelta = MoveItems_DeltaGet(m_touchWay, m_touchDir);
                MoveItems_Touch(m_touchIndex, m_touchWay, m_touchDir);
            }
        }
        else
        {
            if (MoveItems_Fix(m_touchDelta) == true)
            {
                MoveItems_Exit(m_touchDelta, m_touchIndex);
                m_touchIndex = -1;
                SetState(MB_GameState.MB_GameStateCheck);
            }
        }
    }

    public void ManageUpdate()
    {
    }

    /// <summary>
    /// Runs once on entering End. It sets the pause flag, hides the exit button, keeps the higher
    /// of this score and the stored best, sends the stored best to the leaderboard and saves.
    /// PauseGameOverUpdate shows the game-over panel, and Loop does nothing further.
    /// </summary>
    public void ManageEnd()
    {
        if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Init)
        {
            m_pause = true;
            m_hudPauseExitButton.SetActive(false);

            if (m_score > MB_PersistentData.m_instance.m_player.m_score)
            {
                MB_PersistentData.m_instance.m_player.m_score = m_score;
            }

            MB_PersistentData.m_instance.LeaderBoard_Send(MB_PersistentData.m_instance.m_player.m_score);

            MB_PersistentData.m_instance.SavePrefs();
            SetStateSub(MB_GameStateSub.MB_GameStateSub_Loop);
        }
    }

    /// <summary>
    /// Waits until the fade's GetWay() returns false, then loads the Menus scene. Moving to Loop
    /// first keeps the load from being requested again.
    /// </summary>
    public void ManageExit()
    {
        if (m_stateSub == MB_GameStateSub.MB_GameStateSub_Init)
        {
            if (!MB_PersistentData.m_instance.GetFade().GetWay())
            {
                SetStateSub(MB_GameStateSub.MB_GameStateSub_Loop);
                MB_PersistentData.m_instance.LoadLevel("Menus");
            }
        }
    }

    /// <summary>
    /// Slides one panel along x between -1400 (hidden) and 0, at least 8 units per frame; the first
    /// step from -1400 at 60 fps with factor 10 is about 233. A panel is activated only when it
    /// starts exactly at -1400, and deactivated when it returns there.
    /// </summary>
    public void PauseGameOverUpdate(GameObject obj, bool val, bool cancel)
    {
        float _transposeH = -1400f;
        float _alpha;
        const float _maxCancel = 0.7f;
        Vector3 _position = obj.transform.position;

        if (val == true)
        {
            if (_position.x == _transposeH)
            {
                obj.SetActive(true);
                if (cancel == false)
                {
                    m_alpha.color = new Color(0, 0, 0, 0);
                    m_alpha.gameObject.SetActive(true);
                }
            }

            _position.x += Mathf.Max(8, (0 - _position.x) * Time.deltaTime * m_accelPause);
            if (_position.x > 0)
            {
                _position.x = 0;
            }

            // With cancel false this call drives the shared dim overlay, raising its alpha toward
            // 0.7 while showing and lowering it while hiding.
            if (cancel == false)
            {
                Color _c = m_alpha.color;
                _alpha = Mathf.Clamp(_c.a + Time.deltaTime * m_accelPause, 0.0f, _maxCancel);
                m_alpha.color = new Color(m_alpha.color.r, m_alpha.color.g, m_alpha.color.b, _alpha);
            }

            // Score texts of both panels are refreshed every frame a panel is showing.
            m_pauseScoreText.text = "" + m_score;
            m_pauseHiScoreText.text = "" + MB_PersistentData.m_instance.m_player.m_score;
            m_gameOverScoreText.text = m_pauseScoreText.text;
            m_gameOverHiScoreText.text = m_pauseHiScoreText.text;
        }
        else
        {
            _position.x += Mathf.Min(-8, (_transposeH - _position.x) * Time.deltaTime * m_accelPause);

            Color _c = m_alpha.color;
            _alpha = Mathf.Clamp(_c.a - Time.deltaTime * m_accelPause, 0.0f, _maxCancel);
            if (cancel == false)
            {
                m_alpha.color = new Color(m_alpha.color.r, m_alpha.color.g, m_alpha.color.b, _alpha);
            }

            if (_position.x <= _transposeH)
            {
                _position.x = _transposeH;
                obj.SetActive(false);
                if (cancel == false)
                {
                    m_alpha.color = new Color(0, 0, 0, 0);
                    m_alpha.gameObject.SetActive(false);
                }
            }
        }

        obj.transform.position = _position;
    }

    /// <summary>
    /// The pause panel shows while paused before End; the game-over panel shows during End only. In
    /// every state exactly one of the two calls has cancel false, so the overlay has a single
    /// owner: the pause panel before End, the game-over panel from End on.
    /// </summary>
    public void PauseGameOverUpdate()
    {
        PauseGameOverUpdate(m_pauseBoard, m_pause && m_state < MB_GameState.MB_GameStateEnd, (m_state >= MB_GameState.MB_GameStateEnd));
        PauseGameOverUpdate(m_gameOverBoard, (m_state >= MB_GameState.MB_GameStateEnd && m_state < MB_GameState.MB_GameStateExit), (m_state < MB_GameState.MB_GameStateEnd));
    }

    /// <summary>
    /// Update itself does not check m_pause, so the state machine keeps running while the pause
    /// panel shows. The panels are updated after the state step every frame.
    /// </summary>
    public void Update()
    {
        m_stateTime += Time.deltaTime;

        switch (m_state)
        {
            case MB_GameState.MB_GameStateStart:
                ManageStart();
                break;

            case MB_GameState.MB_GameStateCheck:
                ManageCheck();
                break;

            case MB_GameState.MB_GameStateWait:
                ManageWait();
                break;

            case MB_GameState.MB_GameStateUpdate:
                ManageUpdate();
                break;

            case MB_GameState.MB_GameStateEnd:
                ManageEnd();
                break;

            case MB_GameState.MB_GameStateExit:
                ManageExit();
                break;
        }

        PauseGameOverUpdate();
    }
}
#endregion // GRID

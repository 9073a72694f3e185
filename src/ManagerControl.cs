/*
 * Runs a tile-matching board in Unity. The 11 by 18 grid keeps its outer ring empty so paths can
 * run around the 9 by 16 inner tiles, and each of 36 kinds is placed four times. A click goes
 * through _tinhtoan to Select or CheckPair. An equal pair is joined when SetReach marks every
 * empty cell the first tile reaches in up to two straight runs, and a straight run from the second
 * tile meets one of them, giving a path of at most three segments. A match empties its map cells
 * at once; OnGUI then draws the path, clears the selection and, through DestroyThis, may slide the
 * remaining tiles in a direction set by the stored levelGame, after which CheckAndSwapThings
 * reshuffles until a joinable pair exists. map, REACH, REACH_ROOT_POS, POS1, POS2 and
 * POS_SAVE_MIDDLE are shared, so each reach query must run ResetReach and SetReach before
 * CheckReach.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ManagerControl : MonoBehaviour {
    /// <summary>
    /// Grid size including the empty border ring; tiles fill rows 1 to 9 and columns 1 to 16, so 9
    /// × 16 = 144 tiles.
    /// </summary>
    public static int NumRow = 11;
    public static int NumCol = 18;
    public List<Sprite> Sprites ;
	public List<Sprite> SpritesBg;
    private int Score;
    public List<GameObject> lsItem = new List<GameObject>();
    /// <summary>
    /// One background square per inner cell, keyed by (row, col) as a Vector2; movebg blanks the
    /// square under each emptied cell.
    /// </summary>
    public Dictionary<Vector2, GameObject> lsBgItem = new Dictionary<Vector2, GameObject>();
    /// <summary>
    /// CheckPair and the hide coroutines look up and remove both selected cells here by (row, col).
    /// </summary>
    public Dictionary<Vector2, GameObject> ls_items = new Dictionary<Vector2, GameObject>();
    /// <summary>
    /// Each tile object is stored under its (row, col) when created; the code here only changes its
    /// sprite afterwards, so Swap2 and Swap move a tile by swapping sprites between fixed objects.
    /// </summary>
    public Dictionary<Vector2, GameObject> ls_Fullitems = new Dictionary<Vector2, GameObject>();
    public float ItemWidth;
    public float ItemHeight;
    public float Distance;
    public GameObject Item;
    public GameObject bgITem;
    /// <summary>
    /// Row offsets are DY and column offsets DX: direction 0 is row -1, 1 is row +1, 2 is column
    /// -1, 3 is column +1. D holds the two signs for one-axis walks.
    /// </summary>
    private static int[] DX = { 0, 0, -1, 1 };
    private static int[] DY = { -1, 1, 0, 0 };
    private static int[] D = { -1, 1 };
    private Vector3 _center;
	private Sprite sprBg;
    public GameObject _line;
    public GameObject _line1;
    /// <summary>
    /// Start cell of the last SetReach; CheckReach uses it as the first point of the path.
    /// </summary>
    public Vec2 POS1_SAVE;
    private Vec2 CheckReach_Fast_temp;
    /// <summary>
    /// Tile kind per cell, or -1 for empty. CreateMatrix fills only inner cells, so the border
    /// stays -1 and paths can run around the tiles.
    /// </summary>
    public int[,] map = new int[NumRow, NumCol];
    public Vec2 POS1 = null;
    public Vec2 POS2 = null;
    /// <summary>
    /// Number of tile kinds; GetSpriteItem loads this many sprites and CreateMatrix spreads kinds 0
    /// to SumItem - 1 over the board.
    /// </summary>
    private int SumItem = 36;
    public int POS1_SAVE_INDEX;
    /// <summary>
    /// Marked cell where the second end's straight run met the start's reach; set by the check
    /// functions and read by CheckReach and drawALine.
    /// </summary>
    public Vec2 POS_SAVE_MIDDLE = null;
    /// <summary>
    /// Tiles left on the board; Update reloads the scene when it reaches zero.
    /// </summary>
    public int NumItem;
    private int LevelGame;
    public Sprite[] Backgrounds;
    bool isClickShowUpload = false;
    public GameObject bgClick2;
    GameObject[] bgClick;
    GameObject[] lsLine;
    bool isLine = false;
    float timeLine;
    Vector3 _pos_start;
    Vector3 _pos_stop;
    public bool isShowUpload = true;
    /// <summary>
    /// Frames counted down after Escape before the game is paused.
    /// </summary>
    int countShow = 100;
    private Color color = Color.red;

    void Start()
    {
        GameObject _imgBg = GameObject.Find("bg4");
        // Range with int arguments excludes the upper bound, so any background index can be
        // picked.
        _imgBg.GetComponent<SpriteRenderer>().sprite = Backgrounds[UnityEngine.Random.Range(0, Backgrounds.Length)];
        this.Distance = 0.0f;
        PlayerPrefs.SetInt("isShowFullAdmob", 1);
        // The cell pitch is the prefab's rendered size, so tiles and backgrounds sit edge to edge.
        this.ItemWidth = this.Item.GetComponent<Renderer>().bounds.size.x;
        this.ItemHeight = this.Item.GetComponent<Renderer>().bounds.size.y;
        if (PlayerPrefs.HasKey("Score"))
        {
            this.Score = PlayerPrefs.GetInt("Score");
        }
        else
        {
            Score = 0;
        }
        // Each scene load moves the stored level one step through 1 to 5, and a missing key starts
        // at 1. DestroyThis reads it to pick the slide direction. Example: stored 3 becomes 4
        // (slide down); stored 5 becomes 6, which is stored as 1.
        if (PlayerPrefs.HasKey("levelGame"))
        {

            
            LevelGame = PlayerPrefs.GetInt("levelGame");
            LevelGame++;
            if (LevelGame>5)
            {
				PlayerPrefs.SetInt("levelGame",1);
            }
            else
            {

                PlayerPrefs.SetInt("levelGame", LevelGame); 
            }
            
           
        }
        else
        {
            PlayerPrefs.SetInt("levelGame", 1); 
        }

        // With 18 columns and 11 rows this is (8.5 × width, 5 × height), so subtracting it from
        // (col × width, row × height) puts cell (0,0) at the lower left and the grid around the
        // world origin; the added 0.05 moves every cell down by that much.
        _center = new Vector2(ItemWidth * NumCol - ItemWidth, ItemHeight * NumRow - ItemHeight) / 2;
        _center += new Vector3(0, 0.05f, 0);

        // Sprites and sprBg must be loaded first, because CreateMatrix indexes Sprites and
        // CreateMatrixBg uses sprBg.
        GetSpriteItem();
        int t_rotate = UnityEngine.Random.Range(0, 4);
        CreateMatrix();
        CreateMatrixBg();
        PlayerPrefs.SetInt("isDialogUpLoad", 0);
        
    }
	
	
	
    public bool checkValue(int x, int y)
    {
        if (map[x, y] == -1)
        {
            return false;
        }
        return true;
    }

    void Update()
    {
        // The clamp keeps "D6" at six digits; for example, 120 shows as "000120".
        if (Score >= 999999)
        {
            Score = 999999;
        }
        string txtScore = Score.ToString("D6");
        GameObject.Find("txtSocre").GetComponent<Text>().text = txtScore;
        // Only the first Escape acts, since isShowUpload is cleared; disabling the colliders stops
        // clicks on tiles.
        if (Input.GetKey(KeyCode.Escape)&&isShowUpload ==true)
        {
            GameObject[] _item = GameObject.FindGameObjectsWithTag("item");
            foreach (GameObject v in _item)
            {
                v.GetComponent<BoxCollider2D>().enabled = false;
            }
           
            isClickShowUpload = true;
            isShowUpload = false;
        }    

        if (isClickShowUpload == true)
        {
            // countShow starts at 100 and drops once a frame, so it reaches -1 and timeScale
            // becomes 0 on the 101st frame after Escape.
            countShow--;
            if (countShow < 0 )
                Time.timeScale = 0;
        }

        // NumItem starts at 144 and drops by 2 per match, so the 72nd match reloads GameScene,
        // whose Start then advances the level.
        if (NumItem <= 0)
        {
            Application.LoadLevel("GameScene");
        }
    }


    /// <summary>
    /// The first argument is the row; it becomes R of the Vec2. Picking the selected tile again
    /// clears the selection, and a different second tile is tested as a pair.
    /// </summary>
    public void _tinhtoan(int _hang, int _cot)
    {
        if (POS1 != null && POS1.C == _cot && POS1.R == _hang)
        {
            
            DeSelect();
            bgClick = GameObject.FindGameObjectsWithTag("bgclick");
            foreach (GameObject v in bgClick)
            {
                Destroy(v);
            }

        }
        else
        {
            if (POS1 == null)
            {
              
                Select(new Vec2(_hang, _cot));
            }
            else
            {
               
                CheckPair(new Vec2(_hang, _cot));
            }

        }
    }

    private void Select(Vec2 pos)
    {
        POS1 = new Vec2(pos.R, pos.C);
    }

    private void DeSelect()
    {
        POS1 = null;
        POS2 = null;
        Debug.Log("DeSelect");
    }

    /// <summary>
    /// Runs on the second pick. A pair scores only when both cells hold the same kind and
    /// CheckpairOnly finds a path; otherwise both cells' ls_items entries are removed, every
    /// bgclick object is destroyed and the selection is cleared.
    /// </summary>
    private void CheckPair(Vec2 pos)
    {
   
        POS2 = new Vec2(pos.R, pos.C);
        if (map[POS1.R, POS1.C] != map[POS2.R, POS2.C])
        {
            int hang1 = POS1.R;
            int cot1 = POS1.C;
            int hang2 = POS2.R;
            int cot2 = POS2.C;
            GameObject item2 = ls_items[new Vector2(hang2, cot2)];
            GameObject item1 = ls_items[new Vector2(hang1, cot1)];
            ls_items.Remove(new Vector2(hang1, cot1));
            ls_items.Remove(new Vector2(hang2, cot2));
            // The sound plays when state_sound is anything but 1; a missing key reads as 1, so it
            // stays silent.
            int sound = PlayerPrefs.GetInt("state_sound", 1);
            if (sound != 1)
                GameObject.Find("SoundFail").GetComponent<AudioSource>().Play();
            
            Debug.Log("KHONG PHAI LA 1 CAP");
            bgClick = GameObject.FindGameObjectsWithTag("bgclick");
            foreach (GameObject v in bgClick)
            {
                Destroy(v);
            }
            POS1 = null;
            POS2 = null;
        }
        else
        {
            //tinh xem có thể ké được hay k?
            LPath _line = CheckpairOnly(POS1, POS2);
            if (_line != null)
            {
                // Two empty cells compare equal (-1 == -1), so this guard keeps a pair of empty
                // cells from scoring.
                if (map[POS1.R, POS1.C] != -1)
                {
                    PlayerPrefs.SetInt("countItem", 0);
                    if (ls_items.Count > 0)
                    {

                        // StartCoroutine runs each hide coroutine up to its first yield at once,
                        // so both map cells become -1 now, while POS1 and POS2 are still set.
                        StartCoroutine(hideItem1());
                        StartCoroutine(hideItem2());

                        Score += 10;
                    }


                    PlayerPrefs.SetInt("Score", Score);
                    NumItem -= 2;
                    int sound = PlayerPrefs.GetInt("state_sound", 1);
                    if (sound != 1)
                        GameObject.Find("bg4").GetComponent<AudioSource>().Play();
                    // POS1 and POS2 stay set in this branch; OnGUI draws the path only while they
                    // and POS_SAVE_MIDDLE are non-null, and drawALine then clears them.
                    StartCoroutine(deletebgclick());
                }
            }
            else
            {
                int hang1 = POS1.R;
                int cot1 = POS1.C;
                int hang2 = POS2.R;
                int cot2 = POS2.C;
                GameObject item2 = ls_items[new Vector2(hang2, cot2)];
                GameObject item1 = ls_items[new Vector2(hang1, cot1)];
                ls_items.Remove(new Vector2(hang1, cot1));
                ls_items.Remove(new Vector2(hang2, cot2));
				Debug.Log ("khong thay dương di ");
				bgClick = GameObject.FindGameObjectsWithTag ("bgclick");
				print ("----- "+ bgClick.Length);
				foreach (GameObject v in bgClick) {
					Destroy (v);
				}
				POS1 = null;
				POS2 = null;
            }

        }

    }

	/// <summary>
	/// Half a second later, destroys every object tagged bgclick, which is after the 0.4 s sprite
	/// removal of the matched tiles.
	/// </summary>
	IEnumerator deletebgclick() {

		yield return new WaitForSeconds(0.5f);
		bgClick = GameObject.FindGameObjectsWithTag ("bgclick");
		foreach (GameObject respawn in bgClick) {
			Destroy (respawn);
		}
	}

    /// <summary>
    /// The map cell empties at once; the sprite is cleared 0.4 s later, the same delay the slide
    /// and background coroutines wait. The GameObject stays in ls_Fullitems with a null sprite.
    /// </summary>
    IEnumerator hideItem1()
    {
        int RowItem1 = POS1.R;
        int ColItem1 = POS1.C;
        GameObject _itemselect1 = ls_items[new Vector2(RowItem1, ColItem1)];
        ls_items.Remove(new Vector2(RowItem1, ColItem1));
        map[RowItem1, ColItem1] = -1;

        yield return new WaitForSeconds(0.4f);
        _itemselect1.GetComponent<SpriteRenderer>().sprite = null;
    }

    IEnumerator hideItem2()
    {
     
        int RowItem2 = POS2.R;
        int ColItem2 = POS2.C;
        GameObject _itemselect = ls_items[new Vector2(RowItem2, ColItem2)];
        ls_items.Remove(new Vector2(RowItem2, ColItem2));
        map[RowItem2, ColItem2] = -1;

        yield return new WaitForSeconds(0.4f);
        _itemselect.GetComponent<SpriteRenderer>().sprite = null;
        
    }

    /// <summary>
    /// One background square per inner cell, at the same position as that cell's tile.
    /// </summary>
    private void CreateMatrixBg()
    {
        for (int i = 1; i < NumRow - 1; i++)
            for (int j = 1; j < NumCol - 1; j++)
            {
                GameObject item = Instantiate(bgITem, this.transform.position, Quaternion.identity) as GameObject;
                item.transform.position = new Vector3(j * ItemWidth, i * ItemHeight, 0) - _center;
                item.GetComponent<SpriteRenderer>().sprite = sprBg;
                lsBgItem.Add(new Vector2(i, j), item);

            }
    }

    private void CreateMatrix()
    {
        // Counts inner cells: 9 × 16 = 144.
        int _sumItem = 0;
        for (int i = 0; i < NumRow; i++)
        {
            for (int j = 0; j < NumCol; j++)
            {
                map[i, j] = -1;
                // Every cell gets a Vec2 here because SetReach writes .R into REACH_ROOT_POS even
                // when not tracking. SetReach on a grid that CreateMatrix has not set up would hit
                // null.
                REACH_ROOT_POS[i, j] = new Vec2(); 
            }
        }
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = 1; j < NumCol - 1; j++)
            {
                _sumItem++;
            }
        }
        NumItem = _sumItem;
       
        // 144 is even, so this return is not taken with the current sizes; if it were, the map
        // would stay all -1.
        if (_sumItem % 2 == 1)
        {
            Debug.LogError(" pikachu la so le");
            return;
        }

        // temp1[0..35] holds 0..35 and temp1[36..71] holds 35..0; temp[0..71] copies that and
        // temp[72..143] mirrors it, so each of the 36 kinds appears exactly four times. These
        // loops need _sumItem to be 4 × SumItem.
        int[] temp = new int[_sumItem];
        int[] temp1 = new int[_sumItem];

        for (int t2 = 0; t2 < SumItem; t2++)
        {
            temp1[t2] = t2;
        }
        for (int t2 = SumItem; t2 < SumItem * 2; t2++)
        {
            temp1[t2] = temp1[SumItem * 2 - t2 - 1];
        }

        for (int t = 0; t < _sumItem / 2; t++)
        {
            temp[t] = temp1[t];
        }
        for (int t = _sumItem / 2; t < _sumItem; t++)
        {
            temp[t] = temp[_sumItem - t - 1];
        }

        // 72 swaps of two random positions (which may coincide); this permutes the kinds without
        // changing their counts, so every kind can still be paired off.
        for (int t = 0; t < _sumItem / 2; t++)
        {

            int r = UnityEngine.Random.Range(0, _sumItem);
            int tem2 = UnityEngine.Random.Range(0, _sumItem);
            int temp_ = temp[r];
            temp[r] = temp[tem2];
            temp[tem2] = temp_;
        }

        // Kinds are laid out row by row from row 1, column 1, and Item's Row and Col are set to
        // the map indices.
        int index = 0;
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = 1; j < NumCol - 1; j++)
            {
                GameObject item = Instantiate(Item, this.transform.position, Quaternion.identity) as GameObject;
                item.transform.position = new Vector3(j * ItemWidth, i * ItemHeight, 0) - _center;
                item.GetComponent<Item>().Row = i;
                item.GetComponent<Item>().Col = j;
                int _randomIndex = temp[index];
                map[i, j] = _randomIndex;
                item.GetComponent<SpriteRenderer>().sprite = Sprites[_randomIndex];
                item.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                index++;
                ls_Fullitems.Add(new Vector2(i,j),item);
            }
        }
    }

    /// <summary>
    /// Appends it1 to it36 from Resources/Items, so with an empty list Sprites[k] is it(k+1) and
    /// matches map kind k.
    /// </summary>
    void GetSpriteItem()
    {
        for (int i = 1; i <= SumItem; i++)
        {
            Sprites.Add(Resources.Load<Sprite>("Items/it" + i));

        }
		for(int j = 1; j <= 4; j++) 
		{
			SpritesBg.Add(Resources.Load<Sprite>("GamePlay/bg" + j));
		}

		sprBg = Resources.Load<Sprite>("Items/bg");
    }

    /// <summary>
    /// Cells marked by the last SetReach; SetReach only sets entries true, so ResetReach has to run
    /// before it.
    /// </summary>
    public bool[,] REACH = new bool[NumRow,NumCol];
    /// <summary>
    /// For each marked cell, R is -1 when the cell lies on a straight run from the start; otherwise
    /// it holds the turn cell of its two-run route when tracked.
    /// </summary>
    public Vec2[,] REACH_ROOT_POS = new Vec2[NumRow,NumCol];

    public LPath CheckpairOnly(Vec2 v0, Vec2 v1)
    {
        ResetReach();
        SetReach(v0,true);
        return CheckReach(v1,true);
    }

    /// <summary>
    /// Clears every mark so a new SetReach starts from an empty set.
    /// </summary>
    public void ResetReach()
    {
        for (int i = 0; i < NumRow; i++)
        {
            for (int j = 0; j < NumCol; j++)
            {
                if (REACH[i, j])
                    REACH[i, j] = false;
            }
        }

    }

    /// <summary>
    /// Marks in REACH every empty cell the start v can reach through -1 cells with one straight
    /// segment, or with two segments at a right angle. First-segment cells get root R = -1. With
    /// tracking, a second-segment cell's root is the cell where it turned. v itself is marked, so
    /// CheckReach_Fast also stops on it when it lies straight ahead. This also stores v in POS1_SAVE
    /// for CheckReach.
    /// </summary>
    public void SetReach(Vec2 v, bool isneedtotrack=false)
    {
        POS1_SAVE = new Vec2(v.R,v.C);
        REACH[v.R, v.C] = true;

        // First walks up and down the start's column. Each empty cell there is a first-run cell,
        // and SetReachHorizontal then marks the row through it. With 11 rows the grid edge ends
        // this walk before the cap of 16.
        for (int dir = 0; dir < 2; dir++)
        {
            // Each way until the grid edge or the first tile ends the run.
            for (int dr = 1; dr < 16; dr++)
            {
                int x = v.R + dr * D[dir];
                if (x < 0 || x >= NumRow)
                {
                    break;
                }
                // The first tile ends the run, even one of the same kind; the check functions find
                // the second end from its own side.
                if (map[x, v.C] != -1)
                {
                    break;
                }
                REACH[x, v.C] = true;
                if (isneedtotrack==true)
                {
                    REACH_ROOT_POS[x, v.C] = new Vec2();
                }
                REACH_ROOT_POS[x, v.C].R = -1;
                SetReachHorizontal(new Vec2(x, v.C), isneedtotrack);
            }
        }


        // Then walks along the start's row, with SetReachVertical marking the column through each
        // cell. Cells in the start's own row and column are marked only by these first runs, so
        // their root R is -1.
        for (int dir = 0; dir < 2; dir++)
        {
            for (int dr = 1; dr < NumCol; dr++)
            {
                int y = v.C + dr * D[dir];
                if (y < 0 || y >= NumCol)
                {
                    break;
                }
                if (map[v.R, y] != -1)
                {
                    break;
                }
                REACH[v.R, y] = true;
                if (isneedtotrack == true)
                {
                    REACH_ROOT_POS[v.R, y] = new Vec2();
                }
                REACH_ROOT_POS[v.R, y].R = -1;
                SetReachVertical(new Vec2(v.R, y), isneedtotrack);
            }
        }
    }

    /// <summary>
    /// Marks empty cells in v's row on both sides up to the first tile or the edge. Cells already
    /// marked keep their root, so a first-run cell stays at R -1 and a cell reachable two ways
    /// keeps the first turn found. Without tracking no root is written.
    /// </summary>
    public void SetReachHorizontal(Vec2 v, bool isneedtotrack = false)
    {
        for (int dir = 0; dir < 2; dir++)
        {
            for (int dr = 1; dr < NumCol; dr++)
            {
                int y = v.C + dr * D[dir];
                if (y < 0 || y >= NumCol)
                {
                    break;
                }
                if (map[v.R, y] != -1)
                {
                    break;
                }
                if (!REACH[v.R, y])
                {
                    REACH[v.R, y] = true;
                    if (isneedtotrack == true)
                    {
                        REACH_ROOT_POS[v.R, y].R = v.R;
                        REACH_ROOT_POS[v.R, y].C = v.C;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs after drawALine, and the stored level picks what follows a match: 1 only blanks
    /// backgrounds, 2 slides tiles left, 3 right, 4 down, 5 top, and any other value acts as 1.
    /// Every branch goes through RemoveBg, so checkwin runs each time.
    /// </summary>
    void DestroyThis()
    {
        int DirChange = PlayerPrefs.GetInt("levelGame", 1);
        switch (DirChange)
        {
            case 1:
                RemoveBg();
                break;
            case 2:
                SortArrayLeft();
                break;
            case 3:
                SortArrayRight();
                break;
            case 4:
                SortArrayDown();
                break;
            case 5:
                SortArrayTop();
                break;
            default:
                RemoveBg();
                break;

        }    
       
        StartCoroutine(deleteLine());
    }
       
       
    

	/// <summary>
	/// After 0.4 s, destroys every object tagged line.
	/// </summary>
	IEnumerator deleteLine() {
		
		yield return new WaitForSeconds(0.4f);
		lsLine = GameObject.FindGameObjectsWithTag ("line");
		foreach (GameObject respawn in lsLine) {
			Destroy (respawn);
		}
	}

    /// <summary>
    /// Marks empty cells in v's column on both sides up to the first tile or the edge, keeping the
    /// root of cells already marked. The cap of 16 never binds, because 11 rows end the walk first.
    /// </summary>
    public void SetReachVertical(Vec2 v, bool isneedtotrack = false)
    {
        for (int dir = 0; dir < 2; dir++)
        {
            for (int dr = 1; dr < 16; dr++)
            {
                int x = v.R + dr * D[dir];
                if (x < 0 || x >= NumRow)
                {
                    break;
                }
                if (map[x, v.C] != -1)
                {
                    break;
                }
                if (!REACH[x, v.C])
                {
                    REACH[x, v.C] = true;
                    if (isneedtotrack == true)
                    {
                        REACH_ROOT_POS[x, v.C].R = v.R;
                        REACH_ROOT_POS[x, v.C].C = v.C;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Call this after SetReach on the start. If a straight run from v reaches any marked cell, the
    /// path has at most three segments. It is built from 2, 3 or 4 corner points. It is straight
    /// when start, middle and v share a row or a column. It has one bend when start and middle line
    /// up, and two bends otherwise, taking the turn from REACH_ROOT_POS. Returns null when no marked
    /// cell is reached.
    /// </summary>
    public LPath CheckReach(Vec2 v, bool is_slow = false)
    {
        bool is_exist = false;
        if (is_slow)
        {
            
            is_exist = CheckReach_Slow(v);
        }
        else
        {
            
            is_exist = CheckReach_Fast(v);
        }
        if (is_exist)
        {
            // Example: start (2,3), v (2,7), with the slow scan from v meeting marked (2,6). All
            // three share row 2, so the path is the two points (2,3) and (2,7).
            if (POS1_SAVE.R == v.R && POS_SAVE_MIDDLE.R == v.R)
            {
         
                return new LPath(new Vec2(POS1_SAVE.R, POS1_SAVE.C), new Vec2(v.R, v.C));
            }
            if (POS1_SAVE.C == v.C && POS_SAVE_MIDDLE.C == v.C)
            {
                
                return new LPath(new Vec2(POS1_SAVE.R, POS1_SAVE.C), new Vec2(v.R, v.C));
            }
            // Example: start (2,3), middle (5,3), v (5,8). Start and middle share column 3, which
            // gives (2,3), (5,3), (5,8) with one bend.
            if (POS1_SAVE.R == POS_SAVE_MIDDLE.R || POS1_SAVE.C == POS_SAVE_MIDDLE.C)
            {
        
                return new LPath(new Vec2(POS1_SAVE.R, POS1_SAVE.C), new Vec2(POS_SAVE_MIDDLE.R, POS_SAVE_MIDDLE.C), new Vec2(v.R, v.C));
            }
              
            // The bend Vec2 is passed as is, not copied, so a later tracked SetReach can rewrite
            // it.
            return new LPath(new Vec2(POS1_SAVE.R, POS1_SAVE.C), REACH_ROOT_POS[POS_SAVE_MIDDLE.R, POS_SAVE_MIDDLE.C], new Vec2(POS_SAVE_MIDDLE.R, POS_SAVE_MIDDLE.C), new Vec2(v.R, v.C));
        }
        return null;
    }

    /// <summary>
    /// In a shared row or column the end may see POS1 directly. Other pairs use the fast scan that
    /// prefers fewer bends.
    /// </summary>
    public bool CheckReach_Slow(Vec2 v)
    {
        // Uses POS1, the current selection, not POS1_SAVE; in CheckpairOnly both are the same
        // cell.
        int dx = 0;
        int dy = 0;
        // When the ends share a row, the row is tried first, so a clear row gives a direct link
        // before any detour is tried.
        if (POS1.R == v.R)
        {
           
            dx = 0; dy = 1;
            if (CheckReach_Slow_Child(v, dx, dy))
                return true;

            dx = 0; dy = -1;

            if (CheckReach_Slow_Child(v, dx, dy))
                return true;

             dx = 1; dy = 0;

            if (CheckReach_Slow_Child(v, dx, dy))
                return true;

             dx = -1; dy = 0;

            if (CheckReach_Slow_Child(v, dx, dy))
                return true;
        }
        else
        {
            if (POS1.C == v.C)
            {
            
                dx = 1; dy = 0;

                if (CheckReach_Slow_Child(v, dx, dy))
                    return true;
               
                dx = -1; dy = 0;

                if (CheckReach_Slow_Child(v, dx, dy))
                    return true;

                dx = 0; dy = 1;

                if (CheckReach_Slow_Child(v, dx, dy))
                    return true;

                dx = 0; dy = -1;

                if (CheckReach_Slow_Child(v, dx, dy))
                    return true;
            }
            else
            {
                // Ends in different rows and columns can't link straight, so the best-way fast
                // scan decides.
                return CheckReach_Fast(v, true);
            }
        }
        return false;
    }

    /// <summary>
    /// Scans each of four directions from v through empty cells, up to the marked start tile. With
    /// is_find_best_way, a marked cell with root R -1 (one bend at most) returns at once. Otherwise
    /// the first two-bend candidate is kept and used only if no such cell turns up. Without it, the
    /// first marked cell wins.
    /// </summary>
    public bool CheckReach_Fast(Vec2 v, bool is_find_best_way = false)
    {
        // Reset so a candidate left from an earlier call isn't reused.
        CheckReach_Fast_temp = null;
        for (int dir = 0; dir < 4; dir++)
        {
            // dr runs to 18 in every direction; vertical walks leave the grid at row 11 first.
            for (int dr = 1; dr < NumCol; dr++)
            {
                int x = (v.R + dr * DY[dir]);
                int y = (v.C + dr * DX[dir]);
                if (x < 0 || x >= NumRow || y < 0 || y >= NumCol)
                {
                    break;
                }
                // A tile stops the walk unless it is marked. Only the start tile can be, because
                // SetReach marks empty cells and the start.
                if (map[x, y] != -1 && !REACH[x, y])
                {
                    break;
                }
                if (REACH[x, y])
                {
                    // Root R -1 means start, middle and v form a path with at most one bend.
                    if (is_find_best_way == false || REACH_ROOT_POS[x, y].R == -1)
                    {
                  
                        POS_SAVE_MIDDLE = new Vec2(x, y);
                        return true;
                    }
                    else
                    {
                        if (CheckReach_Fast_temp == null)
                        {
                         
                            CheckReach_Fast_temp = new Vec2(x, y);
                        }
                    }
                }
            }
        }
        if (CheckReach_Fast_temp != null)
        {
         
            POS_SAVE_MIDDLE = new Vec2(CheckReach_Fast_temp.R, CheckReach_Fast_temp.C);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks from v by (dx, dy), where dx steps rows and dy steps columns. POS1 is tested before
    /// the tile check because it holds a tile that would otherwise end the walk; reaching it is a
    /// direct link, stored as middle POS1.
    /// </summary>
    public bool CheckReach_Slow_Child(Vec2 v, int dx, int dy)
    {
        for (int dr = 1; dr < NumCol; dr++)
        {
            int x = (v.R + dr * dx);
            int y = (v.C + dr * dy);
            if (x < 0 || x >= NumRow || y < 0 || y >= NumCol)
            {
                break;
            }
            if (x == POS1.R && y == POS1.C)
            {
               
                POS_SAVE_MIDDLE = new Vec2(POS1.R, POS1.C);
                return true;
            }
            if (map[x, y] != -1)
            {
                break;
            }
            // Any marked empty cell is accepted at once, whatever its root, so this can return a
            // two-bend route even when a later direction has a one-bend one.
            if (REACH[x, y])
            {
                POS_SAVE_MIDDLE = new Vec2(x, y);
                return true;
            }
        }
        return false;
    }

    void OnGUI()
    {
        // OnGUI can run several times per frame; drawALine clears POS1 and POS2, so the path is
        // drawn once per match.
        if (POS1 != null && POS2 != null && POS_SAVE_MIDDLE != null)
        {
            drawALine();
        }
    }

    /// <summary>
    /// Rebuilds the path from POS1, POS_SAVE_MIDDLE, POS2 and a derived corner, not from the LPath.
    /// </summary>
    void drawALine()
    {
        isLine = true;
        timeLine = 0;
        //vẽ đường đi   

        float x1 = POS1.C * ItemWidth;
        float y1 = POS1.R * ItemHeight;
        float x2 = POS_SAVE_MIDDLE.C  * ItemWidth;
        float y2 = POS_SAVE_MIDDLE.R  * ItemHeight;
        float x3 = POS2.C * ItemWidth;
        float y3 = POS2.R * ItemHeight;
        // Subtracting _center puts the points on the same positions as the tiles.
        Vector3 _vt1 = new Vector3(x1, y1, -9) - _center;
        Vector3 _vt2 = new Vector3(x2, y2, -9) - _center;
        Vector3 _vt3 = new Vector3(x3, y3, -9) - _center;
        Vector3 _vt4;
       

        // When the middle shares POS2's column, the corner takes POS1's column and the middle's
        // row; otherwise it takes the middle's column and POS1's row. Example: POS1 (2,3), middle
        // (5,3), POS2 (5,8): the columns differ, so the corner is (2,3), POS1 itself, and the
        // first segment has zero length.
        if (POS2.C == POS_SAVE_MIDDLE.C )
        {

            _vt4 = new Vector3(x1, y2, -9) - _center;
        
            
        }else
        {
            _vt4 = new Vector3(x2    , y1, -9) - _center;

          
        }
        CreateLine(_vt1, _vt4);
        CreateLine(_vt2, _vt4);
        CreateLine(_vt3 , _vt2);

        // The selection is cleared before DestroyThis, whose checkwin and CheckAndSwapThings may
        // reshuffle and overwrite POS1_SAVE and POS_SAVE_MIDDLE.
        POS1 = null;
        POS2 = null;

        DestroyThis();
       

    }


    /// <summary>
    /// Stretches a _line instance along the segment and drops a _line1 cap at each end. len uses
    /// only x and y.
    /// </summary>
    public void CreateLine(Vector3 v1, Vector3 v2)
    {
        _pos_start = v1;
        _pos_stop = v2;
        float len = Vector2.Distance(_pos_start, _pos_stop);
        
            GameObject c = (GameObject)Instantiate(_line, Vector3.zero, Quaternion.identity);
            c.name = "line";
            // Local y is scaled by len × 200; for example, len 0.5 gives 100.
            c.transform.localScale = new Vector3(1, len * 1000 / 5);
            // Rotating by angle + 90 turns the object's local y axis, which the scale stretches,
            // onto the segment.
            float angle = GetAngle(_pos_start, _pos_stop);
            angle = angle + 90;
            Quaternion c2 = Quaternion.Euler(0, 0, angle);
            c.transform.localRotation = c2;
            c.transform.localPosition = (_pos_start + _pos_stop) / 2;
            // Line and caps are moved 0.02 in x and +1 in z, so points at z -9 end up at -8.
            c.transform.position = c.transform.position + new Vector3(0.02f, 0, 1);
            v2 = v2 + new Vector3(0.02f, 0, 1);
            Instantiate(_line1, v2, c.transform.localRotation);
            v1 = v1 + new Vector3(0.02f, 0, 1);
            Instantiate(_line1, v1, c.transform.localRotation);
        
       
    }



    /// <summary>
    /// Returns the direction of v1 − v2 in degrees, between -90 and 270. For a vertical segment the
    /// division by zero gives ±Infinity, so Atan gives ±π/2 and the result is ±90. Example: v1
    /// (0,0), v2 (2,0) gives atan(0) + π, which is 180.
    /// </summary>
    public static float GetAngle(Vector3 v1, Vector3 v2)
    {
        if (v1 == v2)
        {
            return 0;
        }
        float _angle = Mathf.Atan((v1.y - v2.y) / (v1.x - v2.x)) + ((v1.x - v2.x < 0) ? Mathf.PI : 0);
        _angle = _angle / Mathf.PI * 180;
        return _angle;
    }

    public void CheckAndSwapThings()
    {
        // Reshuffles until CheckIsAvailable succeeds. An empty board also counts as success, so
        // the loop ends when the level is cleared.
        while (CheckIsAvailable() == false)
        {
            Debug.Log("mang ko con di chuyen. Reset map ");
            ResetMapnew();
        }
    }

    /// <summary>
    /// Puts a bgClick2 instance on both tiles of the first joinable pair; hint_pos0 is null on an
    /// empty board. With no pair it reshuffles once, unlike CheckAndSwapThings, which repeats.
    /// </summary>
    public void SearchItem()
    {
	if (CheckIsAvailable () == true) {
			if (hint_pos0 != null) {
				Debug.Log ("Van Ngon ");
				GameObject _itemselect1 = ls_Fullitems [new Vector2 (hint_pos0.R , hint_pos0.C)];
				GameObject _itemselect2 = ls_Fullitems [new Vector2 (hint_pos1 .R, hint_pos1 .C)];
				Instantiate (bgClick2, _itemselect1.transform.position, Quaternion.identity);
				Instantiate (bgClick2, _itemselect2.transform.position, Quaternion.identity);
			}
	} else {
		Debug.Log ("mang ko duong di chuyen. Reset map ");
		ResetMapnew ();
	}
}

    /// <summary>
    /// Both ends of the last pair found by CheckIsAvailable.
    /// </summary>
    Vec2 hint_pos0 , hint_pos1;
    /// <summary>
    /// Tiles visited before a pair was found; zero after a full scan means the board is empty.
    /// </summary>
    int tcount;
   
	/// <summary>
	/// Returns true when some equal pair can be joined, leaving it in hint_pos0/hint_pos1. Also
	/// returns true when no tile is left; the hints then stay null. For each tile it skips partners
	/// (h, k) with h &lt;= i and k &lt;= j, which includes the tile itself. It overwrites REACH,
	/// REACH_ROOT_POS, POS1_SAVE and POS_SAVE_MIDDLE, so a path found earlier can't be rebuilt from
	/// them afterwards.
	/// </summary>
	public bool CheckIsAvailable()
    {
        tcount = 0;
        hint_pos0 = null;
        hint_pos1 = null;
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = 1; j < NumCol - 1; j++)
            {
                if (map[i, j] != -1)
                {
                    tcount++;
                    ResetReach();
                    SetReach(new Vec2(i, j), true);
                    
                    for (int h = 1; h < NumRow - 1; h++)
                    {
                        for (int k = 1; k < NumCol - 1; k++)
                        {
                            // Every pair of distinct tiles is still tested from one end: if (h,k)
                            // is skipped from (i,j), then from (h,k) the cell (i,j) has both
                            // coordinates at least as large and one larger.
                            if (!(h <= i && k <= j))
                            {
                                if (map[h, k] == map[i, j])
                                {
                                    
                                    // Fast scan without best-way, so any marked cell counts; the
                                    // hint records only the two ends.
                                    if (CheckReach_Fast(new Vec2(h, k)))
                                    {
                                        hint_pos0 = new Vec2(i, j);
                                        hint_pos1 = new Vec2(h, k);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (tcount == 0)
        {//finish game
            return true;
        }
        return false;
    }

    /// <summary>
    /// Swaps each tile with a random inner cell (rows 1 to 9, columns 1 to 16) if that cell holds a
    /// tile. Empty cells stay empty and kind counts stay the same. A single pass does not make sure
    /// a pair exists, which is why CheckAndSwapThings repeats it.
    /// </summary>
    public void ResetMapnew()
    {
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = 1; j < NumCol - 1; j++)
            {
                if (map[i, j] != -1)
                {
                    int rnd_x = UnityEngine.Random.Range(1, NumRow - 1);
                    int rnd_y = UnityEngine.Random.Range(1, NumCol - 1);
                    if (map[rnd_x, rnd_y] != -1)
                    {
                        Swap(new Vec2(i, j), new Vec2(rnd_x, rnd_y));

                    }

                }
            }
        }
    }

    public void SortArrayLeft()
    {
        StartCoroutine(moveleft());
        RemoveBg();

    }
    /// <summary>
    /// Waits 0.4 s, then moves each row's tiles toward column 1 in their order: each empty cell
    /// pulls in the nearest tile to its right. Example row A, -, B, -, C becomes A, B, C, -, -.
    /// Column 16 is not scanned because nothing lies to its right.
    /// </summary>
    IEnumerator moveleft()
    {
        yield return new WaitForSeconds(0.4f);
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = 1; j < NumCol - 2; j++)
            {
                if (map[i, j] == -1)
                {

                    for (int k = j + 1; k < NumCol - 1; k++)
                    {
                        if (map[i, k] != -1)
                        {
                            Swap2(new Vec2(i, j), new Vec2(i, k));
                            break;
                        }
                    }

                }

            }
        }
        CheckAndSwapThings();
    }

    public void SortArrayRight()
    {
        StartCoroutine(moveright());
        RemoveBg();
    }
    /// <summary>
    /// Mirror of moveleft: each empty cell, scanned from column 16 down, pulls in the nearest tile
    /// to its left, so tiles gather at column 16.
    /// </summary>
    IEnumerator moveright()
    {
        yield return new WaitForSeconds(0.4f);
        print(NumRow);
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = NumCol - 2; j > 0; j--)
            {
                if (map[i, j] == -1)
                {

                    for (int k = j - 1; k > 0; k--)
                    {
                        if (map[i, k] != -1)
                        {
                            Swap2(new Vec2(i, j), new Vec2(i, k));
                            break;
                        }
                    }

                }

            }
        }
        CheckAndSwapThings();
    }

    public void SortArrayTop()
    {
        StartCoroutine(movetop());
        RemoveBg();
    }
    /// <summary>
    /// Here i is a column and j a row. Tiles gather at the high row indices, which are higher on
    /// screen, since y = row × ItemHeight.
    /// </summary>
    IEnumerator movetop()
    {
        yield return new WaitForSeconds(0.4f);
        for (int i = 1; i < NumCol - 1; i++)
        {
            for (int j = NumRow - 2; j > 0; j--)
            {
                if (map[j, i] == -1)
                {

                    for (int k = j - 1; k > 0; k--)
                    {
                        if (map[k, i] != -1)
                        {
                            Swap2(new Vec2(j, i), new Vec2(k, i));
                            break;
                        }
                    }

                }

            }
        }
        CheckAndSwapThings();
    }

    public void SortArrayDown()
    {
        StartCoroutine(movedown());
        RemoveBg();
    }
    /// <summary>
    /// Each empty cell, scanned from row 1 up, pulls in the nearest tile above it, so tiles gather
    /// at row 1, the lowest on screen.
    /// </summary>
    IEnumerator movedown()
    {
        yield return new WaitForSeconds(0.4f);
        for (int i = 1; i < NumCol - 1; i++)
        {
            for (int j = 1; j < NumRow - 1; j++)
            {
                if (map[j, i] == -1)
                {

                    for (int k = j + 1; k < NumRow - 1; k++)
                    {
                        if (map[k, i] != -1)
                        {
                            Swap2(new Vec2(j, i), new Vec2(k, i));
                            break;
                        }
                    }

                }

            }
        }
        CheckAndSwapThings();
    }

    public void RemoveBg()
    {
        // The coroutine blanks backgrounds after 0.4 s, while checkwin runs at once.
        StartCoroutine(movebg());
		checkwin ();

    }
    /// <summary>
    /// After 0.4 s, blanks the background of each inner cell that is empty at that moment; it only
    /// ever clears sprites.
    /// </summary>
    IEnumerator movebg()
    {
        yield return new WaitForSeconds(0.4f);
        for (int i = 1; i < NumRow - 1; i++)
        {
            for (int j = 1; j < NumCol - 1; j++)
            {
                if (map[i, j] == -1)
                {
                    GameObject _itemselect1 = lsBgItem[new Vector2(i, j)];
                    _itemselect1.GetComponent<SpriteRenderer>().sprite = null;


                }

            }
        }
    }
	//checkwin
	public void checkwin()
	{
		// isWin ends 0 when any tile remains and 1 when the inner area is empty; the scan stops at
		// the first tile.
		bool isFound = false;
		for (int i = 1; i < NumRow - 1 && !isFound; i++)
		{
			for (int j = 1; j < NumCol - 1; j++)
			{
				if (map[i, j] != -1)
				{
						PlayerPrefs.SetInt ("isWin", 0);
					isFound = true;
					break;

				}
				
				PlayerPrefs.SetInt ("isWin", 1);
			
			}
		}
		// This runs at once, while the shift and background coroutines still wait 0.4 s, so it
		// sees the map before tiles slide; each shift checks again once they have slid.
		CheckAndSwapThings ();
	}
	//swap2
	public void Swap2(Vec2 v0, Vec2 v1)
	{
		// Swaps the map values and the sprites already on the two fixed objects, so an empty
		// cell's null sprite moves along with its -1.
		int _value0 = map [v0.R, v0.C];
		int _value1 = map [v1.R, v1.C];
		map [v0.R, v0.C] = _value1;
		map [v1.R, v1.C] = _value0;

		Sprite temp;
		GameObject _itemSelect0 = ls_Fullitems [new Vector2(v0.R,v0.C)];
		GameObject _itemSelect1 = ls_Fullitems [new Vector2(v1.R,v1.C)];
		temp = _itemSelect0.GetComponent<SpriteRenderer>().sprite;
		_itemSelect0.GetComponent<SpriteRenderer>().sprite = _itemSelect1.GetComponent<SpriteRenderer>().sprite;
		_itemSelect1.GetComponent<SpriteRenderer>().sprite = temp;
	}

    public void Swap(Vec2 v0, Vec2 v1)
    {
        print("Hoan doi");
        // Sets sprites from Sprites by kind, so both cells must hold tiles; ResetMapnew checks
        // both before calling.
        int _value0 = map[v0.R, v0.C];
        int _value1 = map[v1.R, v1.C];
        map[v0.R,  v0.C] = _value1;
        map[v1.R,  v1.C] = _value0;
        
        GameObject _itemSelect0 = ls_Fullitems[new Vector2(v0.R , v0.C)];
        _itemSelect0.GetComponent<SpriteRenderer>().sprite = Sprites[_value1];
        GameObject _itemSelect1 = ls_Fullitems[new Vector2(v1.R , v1.C)];
        _itemSelect1.GetComponent<SpriteRenderer>().sprite = Sprites[_value0];
    }
}

/// <summary>
/// Mutable row and column pair, compared by reference; the empty constructor gives (0, 0).
/// </summary>
public class Vec2
{
    public int R;
    public int C;
    public Vec2()
    {
    }
    public Vec2(int r, int c)
    {
        R = r;
        C = c;
    }
}

/// <summary>
/// Two to four corner points from start to end; the unused ones stay null.
/// </summary>
public class LPath
{
    public Vec2 v0;
    public Vec2 v1;
    public Vec2 v2;
    public Vec2 v3;
    public LPath(Vec2 _v0, Vec2 _v1)
    {
        v0 = _v0;
        v1 = _v1;
    }
    public LPath(Vec2 _v0, Vec2 _v1, Vec2 _v2)
    {
        v0 = _v0;
        v1 = _v1;
        v2 = _v2;
    }
    public LPath(Vec2 _v0, Vec2 _v1, Vec2 _v2, Vec2 _v3)
    {
        v0 = _v0;
        v1 = _v1;
        v2 = _v2;
        v3 = _v3;
    }
}

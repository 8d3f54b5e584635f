/*
 * Keeps one scene-wide pool of pre-built game objects for 11 unit groups, plus a goal post, a unit
 * sign and three timed effects, and turns player swipes into movement, kicks and a drawn pass
 * trail. The order of calls is LoadPrefabs, then PreAllocate, then the activate, query and Dictate
 * methods, because PreAllocate clones the prefabs that LoadPrefabs stored. Units are never created
 * or destroyed during play: ActivateUnit places and enables an inactive pooled object, and
 * DeactivateUnit disables it again. Every per-group array is indexed by the integer value of
 * UnitGroupType. Pool objects are destroyed only in OnDestroy, and only if PreAllocate has
 * completed.
 */
using UnityEngine;

public class MMSCS : MonoBehaviour
{
    /// <summary>
    /// One prefab per group, filled by LoadPrefabs; slot n is the template cloned for group n.
    /// </summary>
    private GameObject[] _unitPFs = new GameObject[11];
    /// <summary>
    /// Per-group pools of cloned objects. PreAllocate sizes each inner array from _unitGOsMax, so
    /// every inner array stays null until then.
    /// </summary>
    private GameObject[][] _unitGOs = new GameObject[11][];
    /// <summary>
    /// Holds the UnitCS of each pooled object, at the same group and slot indices as _unitGOs, so
    /// code can reach a unit's script without calling GetComponent again.
    /// </summary>
    private UnitCS[][] _unitScripts = new UnitCS[11][];

	/// <summary>
	/// Cached singleton. OnDestroy clears it, so the next read of instance searches the scene
	/// again.
	/// </summary>
	private static MMSCS s_Instance = null;
    /// <summary>
    /// Returns the cached instance, or else the first MMSCS found in the scene, which has its Awake
    /// run before it is cached. If the scene has none, a new GameObject named MMSCS is created with
    /// the component added, so this getter never returns null.
    /// </summary>
    public static MMSCS instance {
        get{
            if (s_Instance == null) {
				MMSCS instance = FindObjectOfType(typeof(MMSCS)) as MMSCS;
				if (instance!=null) {
					instance.Awake();
				}
				s_Instance = instance;
            }
            if (s_Instance==null) {
                GameObject obj = new GameObject("MMSCS");
                s_Instance = obj.AddComponent(typeof(MMSCS)) as MMSCS;
            }
            
            return s_Instance;
        }
    }
    
	/// <summary>
	/// Destroys the pooled units and then clears the singleton, so a later read of instance does
	/// not return this destroyed component.
	/// </summary>
	public void OnDestroy() {
        CleanGOs();
		s_Instance = null;
	}
    
    /// <summary>
    /// Pool size per group, indexed like _unitPFs. The sizes add up to 132 objects. Group 7 has
    /// size 0, so its prefab is loaded but never cloned, and GetUnitIndex always returns -1 for it.
    /// </summary>
    private readonly int[] _unitGOsMax = new int[] { 
        7, 1, 10, 30, 30, 10,   
        12, 0, 
        20,
        6, 6
    };

	/// <summary>
	/// Set only at the end of PreAllocate. CleanGOs reads it so it does not walk inner pool arrays
	/// that are still null.
	/// </summary>
	private bool _preAllocated = false;

    /// <summary>
    /// Clears the flag so CleanGOs does nothing until PreAllocate has run on this instance.
    /// </summary>
    private void Awake()
    {
        _preAllocated = false;
    }
        
    /// <summary>
    /// Loads every prefab from Resources into the slot for its group, then loads the goal post,
    /// sign and effect prefabs. It throws UnityException at the first asset that is missing, so the
    /// slots after that one stay null.
    /// </summary>
    public void LoadPrefabs()
    {
        int groupIndex = 0;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/PLAYER_U");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/PLAYER_U");

        groupIndex = 1;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/OPP0");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/OPP0");

        groupIndex = 2;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/OPP1");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/OPP1");

        groupIndex = 3;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/OPP2");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/OPP2");

        groupIndex = 4;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/OPP3");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/OPP3");

        groupIndex = 5;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/OPP4");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/OPP4");

        groupIndex = 6;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/FiniteLine");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/FiniteLine");

        groupIndex = 7;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/Block1");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/Block1");
        
        groupIndex = 8;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/Block2");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/Block2");
        
        groupIndex = 9;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/SpZone0");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/SpZone0");
        
        groupIndex = 10;
        _unitPFs[groupIndex] = (GameObject)Resources.Load("UNIT/SpZone1");
        if (!_unitPFs[groupIndex])
            throw new UnityException("No RESOURCE UNIT/SpZone1");

        // The goal post field holds the prefab here. PreAllocate clones it and keeps only the
        // clone's GoalPostCS.
        _goalpostGO = (GameObject)Resources.Load("GoalPost");
        if (!_goalpostGO)
            throw new UnityException("No RESOURCE GoalPost");
        
        _unitSignPF = (GameObject)Resources.Load("UNIT_SIGN_PF");
        if (!_unitSignPF)
            throw new UnityException("No RESOURCE UNIT_SIGN_PF");

        _fxPF1 = (GameObject)Resources.Load("FX_Goal");
        if (!_fxPF1)
            throw new UnityException("No RESOURCE FX_Goal");
        _fxPF2 = (GameObject)Resources.Load("FX_SmallGoal");
        if (!_fxPF2)
            throw new UnityException("No RESOURCE FX_SmallGoal");
        _fxGlassCrack = (GameObject)Resources.Load("FX_Crack");
        if (!_fxGlassCrack)
            throw new UnityException("No RESOURCE FX_Crack");
    }

    private GameObject _unitSignPF;
    private IndexUnitSignCS _indexUnitSignCS;

    private GameObject _goalpostGO;
    private GoalPostCS _goalpostScript;

    private GameObject _fxPF1;
    private GameObject _fxPF2;
    private GameObject _fxGlassCrack;

    /// <summary>
    /// Builds every pool as inactive clones, then clones the sign and goal post once. The whole
    /// method must finish before any activation or query call, because those calls index the inner
    /// arrays directly. Calling it again replaces the arrays without destroying the earlier clones.
    /// </summary>
    public void PreAllocate()
    {
        int groupIndex = 0;
        int i = 0;
        // The player group is fixed at group 0. Dictate and FindReceiveUnitByPos read their units
        // through this field.
        _playerGroupNo = 0;
        _kickedTime = 0;
        
        // Allocates all inner arrays before filling them. _unitPFs has 11 slots, which matches
        // _unitGOsMax.
        int len = _unitPFs.Length;
        for (groupIndex = 0; groupIndex < len; groupIndex++)
        {
            // A size of 0 gives an empty array. The fill loop for that group then does not run.
            _unitGOs[groupIndex] = new GameObject[_unitGOsMax[groupIndex]];
            _unitScripts[groupIndex] = new UnitCS[_unitGOsMax[groupIndex]];
        }

        // Each group below follows the same steps: clone, disable, rename, cache the UnitCS, then
        // set its last-used slot to -1 so the first search starts at slot 0.
        groupIndex = 0;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "PLAYERS_U";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType.Players");
        }
        // A last-used value of -1 makes GetUnitIndex begin its scan at slot 0.
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;

        groupIndex = 1;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "GOAL_KEEPER";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType.Opp0");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 2;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "OPP1U";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType.Opp1");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 3;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "OPP2U";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType.Opp2");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 4;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "OPP3U";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType.Opp3");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 5;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "OPP4U";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType.Opp4");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 6;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "LINE_SIGN";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType LineSign");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;

        groupIndex = 7;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "Block1";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType Block1");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 8;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "Block2";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType Block2");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;
        
        groupIndex = 9;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "SpZone0";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType SpZone0");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;

        groupIndex = 10;
        len = _unitGOsMax[groupIndex];
        for (i = 0; i < len; i++)
        {
            _unitGOs[groupIndex][i] = (GameObject)GameObject.Instantiate(_unitPFs[groupIndex]);
            if (_unitGOs[groupIndex][i])
            {
                _unitGOs[groupIndex][i].SetActive(false);
                _unitGOs[groupIndex][i].name = "SpZone1";
                _unitScripts[groupIndex][i] = _unitGOs[groupIndex][i].GetComponent<UnitCS>();
            }
            else
                throw new UnityException("Failed Instantiate UnitGroupType SpZone1");
        }
        _lastUsedUnit[groupIndex] = -1;
        _genedUnitNum[groupIndex] = 0;

        // The unit sign is cloned once and only its IndexUnitSignCS is kept. Dictate returns early
        // while this is missing.
        GameObject tempGO = (GameObject)GameObject.Instantiate(_unitSignPF);
        if (tempGO) {
            _indexUnitSignCS = tempGO.GetComponent<IndexUnitSignCS>();
        } else
            throw new UnityException("Failed Instantiate _unitSignPF");
        tempGO = null;

        // The goal post clone is put into its starting state at once, because Dictate and the
        // goal-zone checks read its cached position.
        tempGO = (GameObject)GameObject.Instantiate(_goalpostGO);
        if (tempGO) {
            _goalpostScript = tempGO.GetComponent<GoalPostCS>();
            _goalpostScript.DoInitState();
        } else
            throw new UnityException("Failed Instantiate _goalpostGO");
        tempGO = null;


        // Set last, so a throw earlier in this method leaves CleanGOs disabled.
        _preAllocated = true;
    }

    /// <summary>
    /// Destroys every pooled unit object and drops the cached scripts. It returns at once if
    /// PreAllocate never completed.
    /// </summary>
    private void CleanGOs()
    {
        if (!_preAllocated)
        {
            return;
        }
        
        int i = 0;
        int pLen = 0;
        int j = 0;
        // Matches the 11 groups in _unitGOs.
        int END_J = 11;
        for (j = 0; j < END_J; j++)
        {
            pLen = _unitGOs[j].Length;
            for (i = 0; i < pLen; i++)
            {
                _unitScripts[j][i] = null;
                if (_unitGOs[j][i])
                    GameObject.Destroy(_unitGOs[j][i]);
            }
        }

        _indexUnitSignCS = null;
        _goalpostScript = null;
    }
    
    /// <summary>
    /// Finds a free (inactive) slot round-robin, starting just after the last slot handed out and
    /// wrapping to 0. Example with size 7 and last used 2: it scans 3 to 6, then 0 to 2. With last
    /// used 6, the start wraps to 0 and it scans 0 to 6. It returns -1 when every slot is active or
    /// the pool is empty.
    /// </summary>
    private int GetUnitIndex(UnitGroupType groupId)
    {
        int oldIndex = _lastUsedUnit[(int)groupId];
        int newIndex = -1;
        int oldIndexPlus1 = oldIndex + 1;
        // For an empty pool this is -1, so the start below resets to 0 and neither loop runs.
        int lastIndex = _unitGOsMax[(int)groupId] - 1;

        int i = 0;
        // Wraps past the end so the first loop always starts inside the array.
        if (oldIndexPlus1 > lastIndex)
            oldIndexPlus1 = 0;
        
        // First pass, from the slot after the last one used to the end of the pool.
        for (i = oldIndexPlus1; i <= lastIndex; i++)
        {
            if (!_unitGOs[(int)groupId][i].activeSelf)
            {
                newIndex = i;
                break;
            }
        }
        
        // Second pass, from slot 0 up to the start point, run only if the first pass found
        // nothing.
        if (newIndex < 0) {
            for (i = 0; i < oldIndexPlus1; i++)
            {
                if (!_unitGOs[(int)groupId][i].activeSelf)
                {
                    newIndex = i;
                    break;
                }
            }
        }

        // A value of -1 means no slot is free.
        return newIndex;
    }
    
    /// <summary>
    /// Takes a free slot, moves it to genPos, enables it and runs the unit's Init with its group,
    /// slot and role. It returns the slot, or -1 when the pool is full, and in that case nothing
    /// changes.
    /// </summary>
    public int ActivateUnit(UnitGroupType groupId, Vector3 genPos, UnitCS.RoleType roleState)
    {
        int indexNum = (int)groupId;
        int newIndex = GetUnitIndex(groupId);
        if (newIndex >= 0)
        {
            // Recording the slot makes the next search start after it, which spreads reuse across
            // the pool.
            _lastUsedUnit[indexNum] = newIndex;
            
            // The position is set before the object is enabled, so the unit appears at genPos and
            // not at wherever it was last disabled.
            _unitGOs[indexNum][newIndex].transform.position = genPos;
            _unitGOs[indexNum][newIndex].SetActive(true);
            
            // Init runs after SetActive(true), on the now active object.
            _unitScripts[indexNum][newIndex].Init(groupId, newIndex, roleState);
            // Counts units currently handed out. DeactivateUnit decrements it.
            _genedUnitNum[indexNum] = _genedUnitNum[indexNum] + 1;
        }
        return newIndex;
    }
    
    /// <summary>
    /// Disables the object in the given slot and lowers the group's count. A negative slot, such as
    /// a -1 from a failed ActivateUnit, is ignored.
    /// </summary>
    public void DeactivateUnit(UnitGroupType groupId, int indexNum)
    {
        int cnt = (int)groupId;
        if (indexNum >= 0)
        {
            _unitGOs[cnt][indexNum].SetActive(false);
            _genedUnitNum[cnt] = _genedUnitNum[cnt] - 1;
        }
    }

    /// <summary>
    /// Does nothing if the goal post script is missing, for example after CleanGOs.
    /// </summary>
    public void ResetGoalPost(Vector3 pos)
    {
        if (_goalpostScript) {
            _goalpostScript.Reset(pos);
        }
    }

    /// <summary>
    /// Needs PreAllocate to have run, because it reads the goal post script without a null check.
    /// </summary>
    public Vector3 GetGoalLinePos()
    {
        return _goalpostScript.GetCachedPosition();
    }

    public void ActivateFX(Vector3 genPos) {
    }
    
    /// <summary>
    /// Each effect call clones its prefab at pos and lets Unity destroy the clone after a fixed
    /// delay (1.1, 1.0 or 0.55 seconds). Effects are not pooled.
    /// </summary>
    public void EffectDebris(Vector3 pos)
    {
        GameObject effect = (GameObject)GameObject.Instantiate(_fxPF1, pos, Quaternion.identity);
        GameObject.Destroy(effect, 1.1f);
    }
    
    public void EffectSmallGoal(Vector3 pos)
    {
        GameObject effect = (GameObject)GameObject.Instantiate(_fxPF2, pos, Quaternion.identity);
        GameObject.Destroy(effect, 1.0f);
    }

    public void EffectCrack(Vector3 pos)
    {
        GameObject effect = (GameObject)GameObject.Instantiate(_fxGlassCrack, pos, Quaternion.identity);
        GameObject.Destroy(effect, 0.55f);
    }

    /// <summary>
    /// Slot in player group 0 of the unit currently under the player's control, set through
    /// ResetIndicatedUnit.
    /// </summary>
    public int indicatedPlayerIndex {
        get {
            return _indicatedUnitIndex;
        }
    }

    private int _indicatedUnitIndex;
    private int _playerGroupNo;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last kick. PreAllocate resets it to 0, so timeFromKicked
    /// counts from level load until the first reset.
    /// </summary>
    private float _kickedTime = 0;
    
    /// <summary>
    /// Stamps the current level time. timeFromKicked measures from this moment.
    /// </summary>
    public void ResetPlayerUnitKickTime()
    {
        _kickedTime = Time.timeSinceLevelLoad;
    }

    public void ResetIndicatedUnit(int unitIndex)
    {
        _indicatedUnitIndex = unitIndex;
    }

    /// <summary>
    /// Seconds since the last ResetPlayerUnitKickTime call, measured in level time.
    /// </summary>
    public float timeFromKicked {
        get{
            return Time.timeSinceLevelLoad - _kickedTime;
        }
    }
    
    /// <summary>
    /// Runs once per input update for the controlled unit. It draws its sign, clips the swipe,
    /// steers it left or right, and, when a trail or kick is requested, projects the pass end,
    /// picks a receiver and kicks. Last, it draws a trail whose colour shows the outcome.
    /// </summary>
    public void Dictate(Vector2 swipeV, bool isKick, bool isDrawTrail, bool isValidTrail)
    {
        // Without the sign object there is nothing to draw, so steering and kicking are skipped as
        // well.
        if (!_indexUnitSignCS) {            return;        }
        
        // Assumes the player group holds PlayerUnitCS components; any other UnitCS type here
        // would make the cast throw.
        PlayerUnitCS pUnitScript = (PlayerUnitCS)_unitScripts[_playerGroupNo][_indicatedUnitIndex];
        // The sign is green by default and yellow while the ball is in the Receive_IdleAir state.
        // In that state isDrawTrail is forced off, so there is no steering and a trail is computed
        // only for a kick.
        IndexUnitSignCS.SignType signType = IndexUnitSignCS.SignType.Green;
        
        Vector3 signPos = _unitScripts[_playerGroupNo][_indicatedUnitIndex].itsPos;
        if (BallSCS.currentState == BallStateType.Receive_IdleAir)
        {
            signType = IndexUnitSignCS.SignType.Yellow;
            isDrawTrail = false;
        }
        _indexUnitSignCS.DrawIndexSign(signType, signPos);
        
        // Clipping happens before the steering threshold and the kick vector are derived, so both
        // use the bounded swipe.
        swipeV = Dictate_ClippV(swipeV);

        // Steering is a fixed -1, 0 or +1 chosen by the sign of the clipped x, with a dead zone of
        // ±10, and not a value proportional to the swipe.
        float signedRad = 0;
        if (isDrawTrail) {
            if ( swipeV.x > 10) {
                signedRad = 1.0f;
            }
            if ( swipeV.x < -10 ) {
                signedRad = -1.0f;
            }
        }
        pUnitScript.DoMove(signedRad);
        
        // Screen swipe x/y maps to world x/z. Example: clipped (0, 350) gives kickDir (0, 0, 87.5)
        // and a trail end 35 units ahead of the ball.
        Vector3 kickDir = new Vector3(swipeV.x, 0, swipeV.y);
        kickDir *= 0.25f;

        int receiveUnitIndex = _indicatedUnitIndex;
        // The trail is drawn at y 0.002 and not at y 0.
        Vector3 ballPosXZ = BallSCS.instance.currentPos;
        ballPosXZ.y = 0.002f;

        // With neither a trail nor a kick, the trail ends at the ball and the receiver stays the
        // indicated unit, so a zero-length green trail is drawn.
        Vector3 trailDestPos = ballPosXZ;
        if (isDrawTrail || isKick)
        {
            // The trail end is kickDir scaled by 0.4 from the ball.
            trailDestPos = trailDestPos + (kickDir * 0.4f);

            float goalLinePosZ = _goalpostScript.GetCachedPosition().z;
            
            //making trail route overlapped goal line
            if (ballPosXZ.z < goalLinePosZ && trailDestPos.z > goalLinePosZ + 3.56f)
            {
                // Scales the kick so the trail end lands 3.56 units past the goal line instead of
                // overshooting. Example: ball z 0, goal z 10, unclamped end z 20 gives factor
                // 13.56/20 = 0.678, and the end is then at z 13.56.
                kickDir *= (goalLinePosZ +3.56f - ballPosXZ.z) / (trailDestPos.z - ballPosXZ.z);
                trailDestPos = ballPosXZ + (kickDir * 0.4f);
            }

            // Returns -1 if the shot heads into the goal mouth, a teammate's slot if one is better
            // placed, or otherwise the indicated unit.
            receiveUnitIndex = FindReceiveTarget(kickDir, trailDestPos);

            if (isKick)
            {
                pUnitScript.DoKick(kickDir, receiveUnitIndex);
            }
        }
        pUnitScript = null;

        // Colour rules, in order of priority: grey and translucent when the trail is invalid; red
        // for a shot on goal (-1); white for a pass to a teammate; green when no other receiver is
        // found.
        Color trailColor = Color.green;
        if (receiveUnitIndex != _indicatedUnitIndex)
            trailColor = Color.white;
        if (receiveUnitIndex == -1)
            trailColor = Color.red;

        if (!isValidTrail)
            trailColor = new Color(0.5f, 0.5f, 0.5f, .3f);

        _indexUnitSignCS.DrawTrail(ballPosXZ, trailDestPos, trailColor, true);
    }

    /// <summary>
    /// Bounds the swipe vector. Any swipe longer than 1 is first lengthened by 15 along its
    /// direction. It is then capped at 350 when it points mostly vertically, and at a lower value
    /// when it points mostly sideways. Example: (300, 0) becomes (315, 0), and the cap for |x|=1 is
    /// 320 - 200*1.025 ≈ 115, so the result is about (115, 0).
    /// </summary>
    private Vector2 Dictate_ClippV(Vector2 swipeV)
    {
        float grazedDis = swipeV.magnitude;

        Vector2 swipeDir = swipeV;
        // At a length of 1 or less the swipe is left unnormalised and unextended. It then stays
        // below every possible cap and is returned unchanged.
        if (grazedDis > 1)
        {
            swipeDir = swipeV / grazedDis;
            swipeV = swipeV + (swipeDir * 15);
            grazedDis = grazedDis + 15;
        }

        // The default cap, used when the direction's |x| is 0.7071 or less, that is, at most 45
        // degrees off the vertical.
        float clippDis = 350f;
        // Between |x| 0.7071 and 1 the cap falls linearly from 320 toward about 115. Crossing 45
        // degrees therefore drops the cap from 350 to 320.
        if (swipeDir.x > 0.7071f || swipeDir.x < -0.7071f) {
            float adjustedX = swipeDir.x;
            if (adjustedX < 0)
                adjustedX *= -1f;
            adjustedX = (adjustedX - 0.7071f) * 3.5f; //3.5f == 1 / (1-0.7071f)
            clippDis = 320f - (200 * adjustedX);
        }
        
        // The result keeps the swipe direction and has length equal to the cap.
        if (grazedDis >= clippDis)
        {
            swipeV = swipeDir * clippDis;
        }

        return swipeV;
    }


    /// <summary>
    /// Works out who would receive a kick along kickDir ending at trailDestPos: -1 for a shot into
    /// the goal-mouth span, otherwise the result of FindReceiveUnitByPos.
    /// </summary>
    private int FindReceiveTarget(Vector3 kickDir, Vector3 trailDestPos)
    {
        Vector3 ballPosXZ = BallSCS.instance.currentPos;
        ballPosXZ.y = 0;

        int receiveUnitIndex = _indicatedUnitIndex;
        // Only the direction matters to the goal check. The caller's kickDir is a copy, so it is
        // not changed.
        kickDir.Normalize();
        
        // The goal check runs first, so a shot on goal is never turned into a pass.
        if (GetCheckIsGoalZoneDir(ballPosXZ, kickDir, trailDestPos.z))
        {
            receiveUnitIndex = -1;
            return receiveUnitIndex;
        }
        
        // Uses the ball at y 0 and compares distances only on the x/z plane.
        receiveUnitIndex = FindReceiveUnitByPos(ballPosXZ, trailDestPos);
        return receiveUnitIndex;
    }

    /// <summary>
    /// Picks the active teammate, other than the indicated unit, that is more than 2 units ahead of
    /// the ball in z, within the LvFlowCS min/max pass range of the ball, and closest to the trail
    /// end. It returns the indicated unit if no teammate qualifies.
    /// </summary>
    private int FindReceiveUnitByPos(Vector3 fromPos, Vector3 trailDestPos)
    {
        int receiveUnitIndex = _indicatedUnitIndex;
        
        // Ranges are compared squared, which avoids square roots in the loop.
        float sqrMinLenBUFront = LvFlowCS.LIMIT_MIN_PASS_DIST_Z * LvFlowCS.LIMIT_MIN_PASS_DIST_Z;
        float sqrMaxLenBUFront = LvFlowCS.LIMIT_MAX_PASS_DIST_Z * LvFlowCS.LIMIT_MAX_PASS_DIST_Z;

        Vector3 dist = trailDestPos - fromPos;
        float sqrLen1 = (dist.x * dist.x) + (dist.z * dist.z);
        // The first candidate must be closer to the trail end than sqrt(0.4) of the trail length.
        // Example: a trail 10 long gives 40, so a candidate must lie within about 6.32 of the end.
        // Each accepted candidate then tightens this to its own squared distance.
        sqrLen1 *= 0.4f;

        int j, i = _playerGroupNo;
        int len = _unitGOsMax[i];
        
        for (j=0; j<len; j++)
        {
            // Inactive slots and the kicker itself are skipped.
            if (!_unitGOs[i][j].activeSelf || j == _indicatedUnitIndex)
                continue;
            
            Vector3 pos = _unitScripts[i][j].itsPos;
                    
            // Only units clearly ahead of the ball in +z can receive.
            if (pos.z <= fromPos.z + 2)
                continue;

            // Distance from the ball, checked against the allowed pass range.
            dist = fromPos - pos;
            float sqrLenBUFront = (dist.x*dist.x) + (dist.z * dist.z);
            if (sqrLenBUFront < sqrMinLenBUFront || sqrLenBUFront > sqrMaxLenBUFront)
                continue;

            // Distance from the trail end. This is what ranks the candidates.
            dist = trailDestPos - pos;
            float sqrLen2 = (dist.x*dist.x) + (dist.z * dist.z);
            if (sqrLen2 >= sqrLen1)
                continue;
             
            // Keeping the smaller squared distance makes the loop end on the nearest qualifying
            // unit.
            receiveUnitIndex = j;
            sqrLen1 = sqrLen2;
        }

        return receiveUnitIndex;
    }
    
    /// <summary>
    /// True when the ray from fromPos along dir crosses the goal line's z between fromPos.z and
    /// toPosZ and lands within ±5.35 of the goal's x. Example: from (0,0,0), dir (0.6,0,0.8), goal
    /// at (0,_,10) gives crossX 7.5, which is outside ±5.35, so the result is false.
    /// </summary>
    public bool GetCheckIsGoalZoneDir(Vector3 fromPos, Vector3 dir, float toPosZ)
    {
        bool val = false;
        Vector3 goalPos = _goalpostScript.GetCachedPosition();
        if (fromPos.z < goalPos.z && toPosZ > goalPos.z)
        {
            // Line-plane intersection: this is the x at which the ray reaches the goal's z.
            float crossX = fromPos.x + dir.x * ((goalPos.z - fromPos.z) / dir.z);
            if (crossX >= goalPos.x -5.35f && crossX <= goalPos.x +5.35f)
            {
                val = true;
            }
        }
        return val;
    }

    public void HideUnitSign()
    {
        _indexUnitSignCS.HideT();
    }

    /// <summary>
    /// Returns the VerifyInZone result of the first active group-9 zone, in slot order, whose
    /// result is 0 or more. A result of -1 means no active zone returned a non-negative value.
    /// </summary>
    public float VerifyInSpZone0(Vector3 pos)
    {
        float move = -1;

        int groupIndex = 9;
        int len = _unitGOsMax[groupIndex];
        int i = 0;
        for (i = 0; i < len; i++)
        {
            if (_unitGOs[groupIndex][i].activeSelf)
            {
                float val = _unitScripts[groupIndex][i].VerifyInZone(pos);
                if (val >= 0)
                {
                    move = val;
                    break;
                }
            }
        }

        return move;
    }

    /// <summary>
    /// Same search as VerifyInSpZone0, run over the group-10 zones.
    /// </summary>
    public float VerifyInSpZone1(Vector3 pos)
    {
        float move = -1;

        int groupIndex = 10;
        int len = _unitGOsMax[groupIndex];
        int i = 0;
        for (i = 0; i < len; i++)
        {
            if (_unitGOs[groupIndex][i].activeSelf)
            {
                float val = _unitScripts[groupIndex][i].VerifyInZone(pos);
                if (val >= 0)
                {
                    move = val;
                    break;
                }
            }
        }
        
        return move;
    }

    /// <summary>
    /// Returns the active unit lying farthest below fromPosZ, that is, with the largest positive
    /// fromPosZ - z. Units at or above fromPosZ never count, so the result is -1 if none is below.
    /// Example: z values 8, 3, 12 with fromPosZ 10 give slot 1 (delta 7).
    /// </summary>
    public int FindUFarthestDownward(UnitGroupType groupId, float fromPosZ)
    {
        int index = -1;
        int groupIndex = (int)groupId;
        int len = _unitGOsMax[groupIndex];
        int i = 0;
        float deltaMax = 0;
        for (i = 0; i < len; i++)
        {
            if (_unitGOs[groupIndex][i].activeSelf)
            {
                float delta = fromPosZ - _unitScripts[groupIndex][i].itsPos.z;
                // A strict comparison keeps the lower slot when two units tie.
                if (delta > deltaMax) {
                    deltaMax = delta;
                    index = i;
                }
            }
        }
        
        return index;
    }

    /// <summary>
    /// Among active units at or behind the ball (z ≤ ballPosZ), returns the one with the smallest
    /// currSqdLenBUFront. That value must also be below minSqdDist, which acts as the starting
    /// limit, so the result is -1 if no unit beats it.
    /// </summary>
    public int FindUnitNearestFromUpB(UnitGroupType groupId, float minSqdDist, float ballPosZ)
    {
        int index = -1;
        int groupIndex = (int)groupId;
        int len = _unitGOsMax[groupIndex];
        int i = 0;

        for (i = 0; i < len; i++)
        {
            if (_unitGOs[groupIndex][i].activeSelf)
            {   
                float posZ = _unitScripts[groupIndex][i].itsPos.z;
                // Units ahead of the ball in z are ignored.
                if (ballPosZ >= posZ)
                {
                    float dist = _unitScripts[groupIndex][i].currSqdLenBUFront;
                    if (dist < minSqdDist)
                    {
                        index = i;
                        minSqdDist = dist;
                    }
                }
            }
        }
        
        return index;
    }

    /// <summary>
    /// Despite the name, this checks only active units. It returns the highest slot whose z lies
    /// strictly between ballPosZ and fromPosZ, or -1 if none does.
    /// </summary>
    public int FindInActiveUnit(UnitGroupType groupId, float fromPosZ, float ballPosZ)
    {
        int index = -1;
        int groupIndex = (int)groupId;
        int len = _unitGOsMax[groupIndex];
        int i = 0;
        
        for (i = 0; i < len; i++)
        {
            if (_unitGOs[groupIndex][i].activeSelf)
            {   
                float posZ = _unitScripts[groupIndex][i].itsPos.z;
                // There is no break, so a later matching slot overwrites an earlier one.
                if (ballPosZ < posZ && posZ < fromPosZ)
                {
                    index = i;
                }
            }
        }
        
        return index;
    }

    /// <summary>
    /// Returns the unit's GetBallLetPos for a valid slot, or the given ballPos unchanged when the
    /// slot is negative.
    /// </summary>
    public Vector3 GetLetPos(UnitGroupType groupId, int indexNum, Vector3 ballPos)
    {
        int groupIndex = (int)groupId;
        if (indexNum >= 0) {
            ballPos = _unitScripts[groupIndex][indexNum].GetBallLetPos();
        }
        
        return ballPos;
    }

    /// <summary>
    /// Falls back to world +x when the slot is negative.
    /// </summary>
    public Vector3 GetUnitRight(UnitGroupType groupId, int indexNum)
    {
        Vector3 right = Vector3.right; // vector (1,0,0)
        int groupIndex = (int)groupId;

        if (indexNum >= 0) {
            right = _unitScripts[groupIndex][indexNum].unitRight;
        }
        
        return right;
    }

    /// <summary>
    /// Always reads group 0, which is the player group set in PreAllocate, at the indicated slot.
    /// It needs PreAllocate to have run, because the inner arrays are otherwise null.
    /// </summary>
    public Vector3 GetIndicatedPUPos(Vector3 defaultPos)
    {
        if (_unitScripts != null)
        {
            defaultPos = _unitScripts[0][_indicatedUnitIndex].itsPos;
        }  
        return defaultPos;
    }

    /// <summary>
    /// Returns the given default position when the slot is negative, for example a -1 from a failed
    /// search.
    /// </summary>
    public Vector3 GetUnitPos(UnitGroupType groupId, int unitIndex, Vector3 defaulPos)
    {
        if (unitIndex >= 0)
        {
            int i = (int)groupId;
            defaulPos = _unitScripts[i][unitIndex].itsPos;
        }
        return defaulPos;
    }

    public float GetUnitPosZ(UnitGroupType groupId, int unitIndex, float defaulPosZ)
    {
        if (unitIndex >= 0)
        {
            int i = (int)groupId;
            defaulPosZ = _unitScripts[i][unitIndex].itsPos.z;
        }
        return defaulPosZ;
    }    

    /// <summary>
    /// Reads group 0 at the indicated slot directly, with no slot check.
    /// </summary>
    public float GetSqdDistIndicatedUnitNBall()
    {
        return _unitScripts[0][_indicatedUnitIndex].currSqdLenBUFront;
    }
    
    /// <summary>
    /// Returns zero velocity for a negative slot.
    /// </summary>
    public Vector3 GetUnitVelocity(UnitGroupType groupId, int unitIndex)
    {
        if (unitIndex < 0)
            return Vector3.zero;
        
        return _unitScripts[(int)groupId][unitIndex].unitVelocity;
    }

    /// <summary>
    /// Last slot handed out per group. It is -1 after PreAllocate and is updated only by
    /// ActivateUnit.
    /// </summary>
    private int[] _lastUsedUnit = new int[11];
    /// <summary>
    /// Active-unit count per group: ActivateUnit adds 1 and DeactivateUnit subtracts 1.
    /// </summary>
    private int[] _genedUnitNum = new int[11];

    public int GetGenedUnitNum(UnitGroupType groupId)
    {
        return _genedUnitNum[(int)groupId];
    }
}

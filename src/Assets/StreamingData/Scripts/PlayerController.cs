/*
 * Drives a player character built from separate body parts. Start caches the PlayerParameter of
 * each part held by the CuboldController. The get methods combine those per-part numbers into max
 * HP, weighted scores and a sturdiness total, and item use overwrites part stats and refreshes the
 * UI from them. Update handles the pause menu, attacks, items and jumping, while FixedUpdate turns
 * camera-relative axis input into movement and tracks the jump state shared through IsJumping and
 * SaveFrame.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

    CuboldController cBase;
    public float JumpVal;

    /// <summary>
    /// Set when a jump starts so that the next FixedUpdate skips its landing check.
    /// </summary>
    private bool SaveFrame;
    Rigidbody rigidBody;
    /// <summary>
    /// True from a jump or knockback until FixedUpdate sees the body grounded and not rising; while
    /// true it blocks new jumps.
    /// </summary>
    private bool IsJumping;

    PlayerParameter feetParams;
    PlayerParameter torsoParams;
    PlayerParameter headParams;
    PlayerParameter activeWeaponParams;
    PlayerParameter leftHandParams;
    PlayerParameter rightHandParams;
    PlayerParameter clothParams;
    PlayerParameter hairParams;

    // Use this for initialization
    void Start() {
        cBase = GetComponent<CuboldController>();

        // Each part must carry a PlayerParameter, since the get methods read every cached one.
        feetParams = cBase.feet.GetComponent<PlayerParameter>();
        torsoParams = cBase.torso.GetComponent<PlayerParameter>();
        headParams = cBase.head.GetComponent<PlayerParameter>();
        activeWeaponParams = cBase.activeWeapon.GetComponent<PlayerParameter>();
        leftHandParams = cBase.leftHand.GetComponent<PlayerParameter>();
        rightHandParams = cBase.rightHand.GetComponent<PlayerParameter>();
        clothParams = cBase.cloth.GetComponent<PlayerParameter>();
        hairParams = cBase.hair.GetComponent<PlayerParameter>();

        IsJumping = false;

        // Footstep particles emit at 2 on the ground and 0 in the air; the jump and landing code
        // switches between these.
        cBase.footsteps.emissionRate = 2;

        rigidBody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// PlayerParams
    /// </summary>
    public int getMaxHp()
    {
        // Sums addedHP over the six equipment parts; cloth and hair add none.
        int hp = 0;

        hp += feetParams.addedHP;
        hp += torsoParams.addedHP;
        hp += headParams.addedHP;
        hp += activeWeaponParams.addedHP;
        hp += leftHandParams.addedHP;
        hp += rightHandParams.addedHP;

        return hp;
    }
    
    public int getBoneValue()
    {
        // Weights: torso 40, head 30, feet and each hand 10, so a boneValue of 1 on all five gives
        // 100. Fresh and rotten use the same weights.
        int value = 0;

        value += feetParams.boneValue * 10;
        value += torsoParams.boneValue * 40;
        value += headParams.boneValue * 30;
        value += leftHandParams.boneValue * 10;
        value += rightHandParams.boneValue * 10;

        return value;
    }

    public int getFreshValue()
    {
        int value = 0;

        value += feetParams.freshValue * 10;
        value += torsoParams.freshValue * 40;
        value += headParams.freshValue * 30;
        value += leftHandParams.freshValue * 10;
        value += rightHandParams.freshValue * 10;

        return value;
    }

    public int getRottenValue()
    {
        int value = 0;

        value += feetParams.rottenValue * 10;
        value += torsoParams.rottenValue * 40;
        value += headParams.rottenValue * 30;
        value += leftHandParams.rottenValue * 10;
        value += rightHandParams.rottenValue * 10;

        return value;
    }

    public int getPrincessValue()
    {
        int value = 0;
        // Cloth and hair count 50 each, so princessValue 1 on both gives 100.
        value += clothParams.princessValue * 50;
        value += hairParams.princessValue * 50;
        return value;
    }

    public int getSturyValue()
    {
        int value = 0;

        value += feetParams.sturdy;
        value += torsoParams.sturdy;
        value += headParams.sturdy;
        value += leftHandParams.sturdy;
        value += rightHandParams.sturdy;

        return value;
    }

    /// <summary>
    /// Overwrites every stat except sturdy; newPrincess defaults to 0, so omitting it clears any
    /// princess value.
    /// </summary>
    void changePartParams(PlayerParameter param, int newHP, int newBone, int newFresh, int newRotten, int newPrincess = 0)
    {
        param.addedHP = newHP;
        param.boneValue = newBone;
        param.freshValue = newFresh;
        param.rottenValue = newRotten;
        param.princessValue = newPrincess;
    }

    public void TakeDamage(Vector3 dir, int dmg, int str)
    {
        // Knockback needs str strictly above the sturdy total: with sturdy 3, str 3 does nothing
        // and str 4 applies a push of dir * 40. IsJumping lets FixedUpdate detect the landing
        // afterwards.
        if (rigidBody && str > getSturyValue())
        {
            rigidBody.AddForce(dir * 40, ForceMode.Impulse);
            IsJumping = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Update keeps running while Time.timeScale is 0, which lets the pause branch below read
        // input.
        if (!GameSystem.Instance.gameActive || !GameSystem.Instance.characterInput)
        {
            return;
        }

        if (GameSystem.Instance.gamePaused)
        {
            if (Input.GetButtonDown("Fire1") || Input.GetButtonDown("Jump"))
            {
                // Selection 0 resumes; any other selection quits.
                if (GameSystem.Instance.pauseMenue.selection == 0)
                {
                    GameSystem.Instance.soundSystem.ChangeToMenue(false);
                    GameSystem.Instance.pauseMenue.gameObject.SetActive(false);
                    GameSystem.Instance.gamePaused = false;
                    Time.timeScale = 1;
                }
                else
                {
                    Application.Quit();
                }
            }
            if (Input.GetButtonDown("Cancel"))
            {
                GameSystem.Instance.soundSystem.ChangeToMenue(false);
                GameSystem.Instance.pauseMenue.gameObject.SetActive(false);
                GameSystem.Instance.gamePaused = false;
                Time.timeScale = 1;
            }

            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                GameSystem.Instance.pauseMenue.select(0);
            }
            else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                GameSystem.Instance.pauseMenue.select(1);
            }

            // Returning here keeps attack, item and jump input inactive while paused.
            return;
        }

        if (Input.GetButtonDown("Cancel"))
        {
            // The menu reopens on entry 0, and timeScale 0 stops physics steps until it is
            // resumed.
            GameSystem.Instance.pauseMenue.select(0);
            GameSystem.Instance.soundSystem.ChangeToMenue(true);
            GameSystem.Instance.pauseMenue.gameObject.SetActive(true);
            GameSystem.Instance.gamePaused = true;
            Time.timeScale = 0;
        }

        if (Input.GetButtonDown("Fire1"))
        {
            cBase.ProcessAttackButton();
        }

        if (Input.GetButtonDown("Fire3"))
        {
            GameObject useItem = GameSystem.Instance.collectItemUI.GetUseableItem();
            if (useItem)
            {
                CollectableItem col = useItem.GetComponent<CollectableItem>();

                if (col != null)
                {
                    // Each ID swaps a part's model by name; IDs 1, 2, 4, 5 and 7 also replace that
                    // part's stats, while 3 and 6 leave stats alone.
                    if (col.ItemID == 1) // ZOMBIE HEAD
                    {
                        cBase.head.ChangeObject("zombie_head");
                        changePartParams(headParams, 0, 0, 0, 1);
                    }

                    if (col.ItemID == 2) // PUMPKIN BODY
                    {
                        cBase.torso.ChangeObject("skippy_base_pump");
                        changePartParams(torsoParams, 6, 0, 1, 0);
                    }

                    if (col.ItemID == 3) // FLOWER
                    {
                        cBase.activeWeapon.GetComponent<CuboldBase>().ChangeObject("weapon_4");
                        cBase.activeWeapon.GetComponent<CuboldBase>().changeFrame("iddle1");
                    }

                    if (col.ItemID == 4) // DIAPER
                    {
                        cBase.cloth.GetComponent<CuboldBase>().ChangeObject("cloth_2");
                        cBase.cloth.gameObject.SetActive(true);
                        changePartParams(clothParams, 0, 0, 0, 0, 1);
                    }

                    if (col.ItemID == 5) // LONGHAIR
                    {
                        cBase.hair.GetComponent<CuboldBase>().ChangeObject("hair_3");
                        cBase.hair.gameObject.SetActive(true);
                        changePartParams(hairParams, 0, 0, 0, 0, 1);
                    }

                    if (col.ItemID == 6) // CLUB
                    {
                        cBase.activeWeapon.GetComponent<CuboldBase>().ChangeObject("weapon_1");
                        cBase.activeWeapon.GetComponent<CuboldBase>().changeFrame("iddle1");
                        cBase.activeWeapon.gameObject.SetActive(true);
                    }

                    if (col.ItemID == 7) // BIG MUSHROOM
                    {
                        cBase.head.ChangeObject("skippy_head_shroom");
                        changePartParams(headParams, 1, 0, 1, 0);
                    }

                    // HP and group values are recomputed after any item with a CollectableItem,
                    // even an ID that matched no case above.
                    GameSystem.Instance.lifeBar.SetMaxHp(getMaxHp());
                    GameSystem.Instance.groupUI.updateValues(getBoneValue(), getFreshValue(), getRottenValue(), getPrincessValue());

                    GameObject.Destroy(useItem);
                }
            }
        }

        // Jumping needs the button, no jump in progress and a grounded body.
        if (Input.GetButtonDown("Jump") && !IsJumping && cBase.IsGrounded())
        {
            GetComponent<Rigidbody>().AddForce(0, JumpVal, 0);

            IsJumping = true;
            SaveFrame = true;

            cBase.footsteps.emissionRate = 0;
        }
    }

    void FixedUpdate()
    {
        if (IsJumping)
        {
            if (rigidBody.velocity.y < 0)
            {
                Transform[] allChildren = GetComponentsInChildren<Transform>();
                int partIndex = 0;
                foreach (Transform child in allChildren)
                {
                    GameObject part = child.gameObject;
                    // GetComponentsInChildren includes this object's own Transform, which is
                    // skipped.
                    if (part == gameObject)
                        continue;

                    CuboldBase cPart = part.GetComponent<CuboldBase>();
                    if (cPart)
                    {
                        // partIndex counts only children with a CuboldBase: index 1 gets 16, 2 and
                        // 3 get 18, 5 and up get 19, and 0 and 4 get 0. At a 0.02 s step, 16
                        // becomes 16 * 0.02 * 6 = 1.92.
                        float addVal = 0;
                        if (partIndex == 1)
                            addVal = 16f;
                        else if (partIndex == 2 || partIndex == 3)
                            addVal = 18f;
                        else if (partIndex > 4)
                            addVal = 19f;

                        cPart.AddJumpVal(addVal * Time.deltaTime * 6);
                        partIndex++;
                    }
                }
            }
        }

        // On the first step after a jump, the body can still be grounded with no upward speed,
        // which would end the jump at once; SaveFrame skips that one check.
        if (SaveFrame)
        {
            SaveFrame = false;
        }
        else
        {
            if (IsJumping)
            {
                if (rigidBody.velocity.y <= 0)
                {
                    if (cBase.IsGrounded())
                    {
                        IsJumping = false;
                        cBase.footsteps.emissionRate = 2;
                    }
                }
            }
        }

        // Forward is flattened onto the ground plane, and right is forward turned 90 degrees about
        // Y: a forward of (0,0,1) gives right (1,0,0).
        Vector3 forward = Camera.main.transform.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;

        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");

        // Zeroing the axes instead of returning means ProcessMovement is still called, with no
        // horizontal motion.
        if(!GameSystem.Instance.gameActive || !GameSystem.Instance.characterInput) {
            v = 0;
            h = 0;
        }

        Vector3 move = h * right + v * forward;

        // Caps the length at 1 so diagonals are not faster: h = 1 and v = 1 give about 1.41, which
        // is scaled to 1.
        if (move.sqrMagnitude > 1)
            move = move.normalized;

        if (!IsJumping && !cBase.IsGrounded())
        {
            // Off the ground and not jumping, a downward component of -1 is passed to
            // ProcessMovement.
            move.y = -1;
        }

        if(cBase)
            cBase.ProcessMovement(move);
    }
}

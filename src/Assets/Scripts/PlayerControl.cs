/*
 * Drives the player: joystick movement kept inside the camera view, health and mana whose maximums
 * live in PlayerPrefs, mana-gated skills played as Spine animations, a timed saiyan form, pickups,
 * and game over. Start subscribes to the skeleton's events. MyLoopListener reacts when a skill
 * animation completes by spawning its projectile and scheduling BackToRun, which returns the state
 * to run. heart, mana, score, die and the counters are static, so other scripts such as DefenceCol
 * read and change them. Skills fire only from the run state while canHitOrSkill is true, which the
 * defence button toggles.
 */
using System.Collections;
using UnityEngine;
using Spine;

public class PlayerControl : MonoBehaviour {

    /// <summary>
    /// instance is set only by the first Start to run, through MakeSingleton, while Player is
    /// overwritten by every Start.
    /// </summary>
    public static PlayerControl instance;

    private bool isShowBackToMenu;

    //Count
    public static int countEnemy, countUFO, countBossdie, countSaiyan;

    public static PlayerControl Player;

    public GameObject PanelOver, PanelPlay, PanelEff;
    public static bool die;

    bool canHitOrSkill;

    public AudioSource audiS;
    Rigidbody2D _rig;
    public SkeletonAnimation _ske;

    public UILabel lb, lbGold;
    /// <summary>
    /// Up and Down add or subtract one from _pos; the values run from bot = 1 to top = 3.
    /// </summary>
    public enum _position
    {
        top = 3,
        mid = 2,
        bot = 1,
    }
    public _position _pos;
    float[] _posY = new float[] { -2.1f, 0, 2.1f };
    public GameObject spawmenemy2;
    public enum status
    {
        skill1, skill2, skill3, skillUltimate, run
    }
    private Vector3 _posGoal;
    private bool _canmoveUp, _canmoveDown;
    public status _stt;
    public enum saiyan
    {
        nor, saiyan,
    }
    public saiyan _sai;
    bool _canMove;

    public float speed = 0.00001f;

    // Border
    private float dist;
    private float leftBorder;
    private float rightBorder;
    private float topBorder;
    private float bottomBorder;
    private Rect cameraRect;

    private Vector3 playerSize;

    public GameObject SaiyanButton, EffSaiyan, EffNor, EffSkillKame, EffSkillNagaUltimate, skill1;

    /// <summary>
    /// Current health, mana, saiyan duration in seconds, and distance score. Refills and
    /// regeneration take heart and mana back to the PlayerPrefs values stored under hp and mana.
    /// </summary>
    public static float heart, mana, timesai, score;

    // Use this for initialization
    void Start() {
        MakeSingleton();
        Player = this;
        score = 0f;
        _pos = _position.top;
        _stt = status.run;
        _sai = saiyan.nor;
        countBossdie = countEnemy = countSaiyan = countUFO = 0;
        _canmoveDown = _canmoveUp = _canMove = true;
        _rig = GetComponent<Rigidbody2D>();
        // Of these three handlers, only the Complete one does any work.
        _ske.state.Start += MyStartListener;
        _ske.state.End += MyEndListener;
        _ske.state.Complete += MyLoopListener;
        // GetFloat returns 0 for a missing key, so an unset hp makes heart 0 and the first Update
        // ends the game.
        heart = PlayerPrefs.GetFloat("hp");
        mana = PlayerPrefs.GetFloat("mana");
        timesai = PlayerPrefs.GetFloat("saiyan");
        lbGold.text = PlayerPrefs.GetFloat("gold") + "";
        die = false;
        // PushScore keeps looping until die becomes true.
        StartCoroutine(PushScore());
        canHitOrSkill = true;

        // Biar ga keluar camera
        playerSize = gameObject.GetComponent<BoxCollider2D>().bounds.size;
        // The screen corners converted to world units give the visible rectangle. It is computed
        // once, so later camera moves or resizes do not change it.
        Vector3 min = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 max = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight));
        cameraRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);

        AdsManager.Instance.ShowBanner("TOP");
        AdsManager.Instance.ShowInterstitial();

        Debug.Log("Can Move In Start = " + DraggingScript.canMove);
    }

    void MakeSingleton() {
        if (instance == null) {
            instance = this;
        }
    }

    /// <summary>
    /// Adds one metre every 0.3 s, about 3.3 per second. Once score passes 200, after roughly 60 s,
    /// it activates spawmenemy2 if that object is inactive.
    /// </summary>
    IEnumerator PushScore() {
        while (!die) {
            yield return new WaitForSeconds(.3f);
            score += 1;
            lb.text = score + " m";
            if (score > 200f && !spawmenemy2.activeInHierarchy) {
                spawmenemy2.SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update() {
        #region Back button Disini
        // The flag stops repeated scene loads if Escape is pressed again before the menu scene
        // replaces this one.
        if (Input.GetKeyDown(KeyCode.Escape) && !isShowBackToMenu)
        {
            isShowBackToMenu = true;

            Application.LoadLevel("Menu");
        }
        #endregion

        #region --- mana nor ---
        if (_sai == PlayerControl.saiyan.nor) {
            EffNor.SetActive(true);
            EffSaiyan.SetActive(false);

            // In normal form mana regenerates at 3 per second up to the stored maximum, and the
            // last frame can push it slightly past that maximum. Saiyan form gets no regeneration
            // here, and skills in that form skip the mana check.
            if (mana < PlayerPrefs.GetFloat("mana"))
                mana += Time.deltaTime * 3;
        } else {
            EffSaiyan.SetActive(true);
            EffNor.SetActive(false);
        }
        #endregion

        // Joystick axes times speed times deltaTime, applied in local space by Translate.
        transform.Translate(new Vector3(GeekGame.Input.JoystickMove.instance.H, GeekGame.Input.JoystickMove.instance.V, 0) * speed * Time.deltaTime);

        // Check Border
        if (transform.position.x < cameraRect.xMin + playerSize.x / 2)
        {
            // Each axis is clamped so the collider's half-size stays inside cameraRect. With xMin
            // -8 and a width of 1 the lowest x is -7.5. Every clamp also sets z to 0.
            transform.position = new Vector3(cameraRect.xMin + playerSize.x / 2, transform.position.y, 0);
        }

        if (transform.position.x > cameraRect.xMax - playerSize.x / 2)
        {
            transform.position = new Vector3(cameraRect.xMax - playerSize.x / 2, transform.position.y, 0);
        }

        if (transform.position.y < cameraRect.yMin + playerSize.y / 2)
        {
            transform.position = new Vector3(transform.position.x, cameraRect.yMin + playerSize.y / 2, 0);
        }

        if (transform.position.y > cameraRect.yMax - playerSize.y / 2)
        {
            transform.position = new Vector3(transform.position.x, cameraRect.yMax - playerSize.y / 2, 0);
        }

        // Setting die stops PushScore, the panels are swapped, and the player is destroyed. The
        // rest of this Update still runs, because Destroy takes effect at the end of the frame.
        if (heart <= 0) {
            die = true;
            AdsManager.Instance.ShowInterstitial();
            if (!PanelOver.activeInHierarchy) PanelOver.SetActive(true);
            if (PanelEff.activeInHierarchy) PanelEff.SetActive(false);
            if (PanelPlay.activeInHierarchy) PanelPlay.SetActive(false);
            Destroy(gameObject);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Skill1();
        }
    }

    /// <summary>
    /// False plays saiyanrun once, without looping, and blocks skills. True calls BackToRun, which
    /// restores the looping run animation for the current form and clears any active skill effects.
    /// </summary>
    public void CanHitOrSkillCondition(bool canHitOrSkill)
    {
        this.canHitOrSkill = canHitOrSkill;
        if (!canHitOrSkill)
        {
            _ske.state.SetAnimation(0, "saiyanrun", false);
        }
        else
        {
            BackToRun();
        }
    }

    /// <summary>
    /// From run, this starts the skill1 animation. Normal form needs at least 8 mana and spends 3;
    /// saiyan form spends none. MyLoopListener fires the projectile once the animation completes.
    /// </summary>
    public void Skill1() {
        if (canHitOrSkill == true && _stt == status.run)
        {
            #region --- mana nor ---
            if (_sai == saiyan.nor)
            {
                if (mana >= 8)
                {
                    mana -= 3;
                }
                else
                {
                    return;
                }
            }
            #endregion

            // Cancels a BackToRun still pending from an earlier skill, so it cannot cut this
            // animation short.
            CancelInvoke("BackToRun");
            // The name is built from the form's enum name, giving norskill1 or saiyanskill1, which
            // MyLoopListener matches.
            _ske.state.SetAnimation(0, _sai + "skill1", false);
            _stt = status.skill1;
            skill1.SetActive(true);
        }

        Debug.Log("Can Move = " + DraggingScript.canMove);
        Debug.Log("Dari PlayerControl Script = " + Drag.draggingMode);
    }

    // Test Button SkillUltimate
    public void SkillUltimate()
    {
        // Costs 100 mana in normal form. It spawns the Naga resource at skill1's position straight
        // away, without changing _stt or the animation.
        if (canHitOrSkill == true && _stt == status.run)
        {
            #region --- mana nor ---
            if (_sai == saiyan.nor)
            {
                if (mana >= 100)
                {
                    mana -= 100;
                }
                else
                {
                    return;
                }
            }
            #endregion

            Debug.Log("Skilll Ultimate");
            SkillUltimateRun();
        }
    }

    void SkillUltimateRun()
    {
        Instantiate(Resources.Load("Naga"), skill1.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Costs 35 mana in normal form. The burst itself starts in MyLoopListener when the skill2
    /// animation completes.
    /// </summary>
    public void Skill2() {
        if (canHitOrSkill == true && _stt == status.run) {
            #region --- mana nor ---
            if(_sai == saiyan.nor){
                if(mana >= 35){
                    mana -= 35;
                }else{
                    return;
                }
            }
            #endregion
            _ske.state.SetAnimation(0, _sai + "skill2", false);
            _stt = status.skill2;
            print(_sai + "skill2");
        }
    }

    /// <summary>
    /// While _stt stays skill2, this fires a projectile every 0.1 s with a random vertical offset t
    /// in [-0.4, 0.4] and velocity (20, 10t). BackToRun runs 1 s after the animation completes and
    /// ends the loop, so about ten shots go out.
    /// </summary>
    IEnumerator skill2() {
        while (_stt == status.skill2) {
            skill1.SetActive(false);
            skill1.SetActive(true);
            float t = UnityEngine.Random.Range(-.4f, .4f);
            GameObject skill = Instantiate(Resources.Load(_sai + "skill1"), skill1.transform.position + Vector3.up * t, Quaternion.identity) as GameObject;
            skill.transform.parent = transform.parent;
            skill.transform.localScale = new Vector3(.7f, .7f, 1f);
            skill.GetComponent<Rigidbody2D>().velocity = new Vector2(20, t * 10);
            // For t = 0.2, acos(20/√404) is about 0.0997, the sign of t is +1, and times 20 that
            // gives about 2 degrees about z. Negative t tilts the shot the other way.
            skill.transform.eulerAngles = (new Vector3(0, 0, (t * 10) / Mathf.Abs(t * 10) * Mathf.Acos(20 / Mathf.Sqrt(400 + t * t * 100)))) * 20f;
            skill.name = _sai + "skill1";
            yield return new WaitForSeconds(.1f);
        }
    }

    /// <summary>
    /// Costs 60 mana in normal form. Dragging is blocked for 3 s. The Spine animation freezes after
    /// 0.2 s and resumes at four times speed at 0.5 s.
    /// </summary>
    public void Skillkame() {
        if (canHitOrSkill == true) {
            if (_stt == status.run) {
                #region --- mana nor ---
                if (_sai == saiyan.nor) {
                    if (mana >= 60) {
                        mana -= 60;
                    } else {
                        return;
                    }
                }
                #endregion
                DraggingScript.canMove = false;
                _stt = status.skill3;
                EffSkillKame.SetActive(true);
                EffSkillKame.GetComponent<Animator>().Play("kame");
                _ske.state.SetAnimation(0, _sai + "skill3", false);
                Invoke("stopani", .2f);
                Invoke("_skillKame", .5f);
                // Stopping and then starting the coroutine by name restarts the 3 s window instead
                // of running two timers.
                StopCoroutine("DelayCanMove");
                StartCoroutine("DelayCanMove");
            }
        }

        Debug.Log("Can Move = " + DraggingScript.canMove);
    }
    void stopani() {
        _ske.timeScale = 0;
    }
    void _skillKame() {
        _ske.timeScale = 4;
    }

    IEnumerator DelayCanMove() {
        yield return new WaitForSeconds(3f);
        DraggingScript.canMove = true;
    }

    /// <summary>
    /// From run in normal form, this needs at least 90 mana and a SaiyanButton sprite fill of zero
    /// or less. The form lasts timesai seconds before backToNor runs.
    /// </summary>
    public void SayianBH() {
        if (_stt == status.run) {
            if (_sai == saiyan.nor) {
                if (mana >= 90 && SaiyanButton.GetComponent<UISprite>().fillAmount <= 0) {
                    mana -= 90;
                    countSaiyan++;
                    // Cancels any earlier pending return, so only the new timer ends the form.
                    CancelInvoke("backToNor");
                    Instantiate(Resources.Load("effS"), transform.position, Quaternion.identity);
                    _sai = saiyan.saiyan;
                    BackToRun();
                    Invoke("backToNor", timesai);
                }
            }
        }
    }

    /// <summary>
    /// If the saiyan run loop is playing, the player switches to the normal run at once. Otherwise
    /// only the form flag changes, and the next BackToRun picks up the normal animations.
    /// </summary>
    void backToNor() {
        if (_ske.AnimationName == _sai + "run")
        {
            _sai = saiyan.nor;
            BackToRun();
        }
        _sai = saiyan.nor;
    }

    /// <summary>
    /// Spawns a one-second tele effect and passes it the form's enum index (nor 0, saiyan 1), then
    /// raises the lane by one and plays the sound.
    /// </summary>
    public void Up() {
        if (_canMove == true && _canmoveUp == true) {
            GameObject TeleEff = Instantiate(Resources.Load("tele"), transform.position, Quaternion.identity) as GameObject;
            TeleEff.GetComponentInChildren<telecontrol>().a = (int)_sai;
            Destroy(TeleEff, 1f);
            _pos = _pos + 1;
            audiS.Play();
        }
    }

    public void Down() {
        if (_canMove == true && _canmoveDown == true) {
            GameObject TeleEff = Instantiate(Resources.Load("tele"), transform.position, Quaternion.identity) as GameObject;
            TeleEff.GetComponentInChildren<telecontrol>().a = (int)_sai;
            Destroy(TeleEff, 1f);
            _pos = _pos - 1;
            audiS.Play();
        }
    }

    /// <summary>
    /// Common exit from every skill: allows lane moves, loops the run animation for the current
    /// form, hides the skill effects, and sets the state back to run.
    /// </summary>
    void BackToRun() {
        _canMove = true;
        _ske.state.SetAnimation(0, _sai + "run", true);
        skill1.SetActive(false);
        EffSkillKame.SetActive(false);
        EffSkillNagaUltimate.SetActive(false);
        _stt = status.run;
        // Stopping by name only affects the skill2 coroutine, which MyLoopListener also starts by
        // name.
        StopCoroutine("skill2");
    }

    /// <summary>
    /// daumana refills mana, daumau refills heart, and dau refills both, each to its PlayerPrefs
    /// maximum. gold adds 1 to the saved total.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject.tag == "daumana") {
            mana = PlayerPrefs.GetFloat("mana");
            Instantiate(Resources.Load("effDau"), transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
        if (col.gameObject.tag == "daumau") {
            heart = PlayerPrefs.GetFloat("hp");
            Instantiate(Resources.Load("effDau"), transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
        if (col.gameObject.tag == "dau") {
            mana = PlayerPrefs.GetFloat("mana");
            heart = PlayerPrefs.GetFloat("hp");
            Instantiate(Resources.Load("effDau"), transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
        if (col.gameObject.tag == "gold") {
            PlayerPrefs.SetFloat("gold", (PlayerPrefs.GetFloat("gold") + 1));
            lbGold.text = PlayerPrefs.GetFloat("gold") + "";
            Instantiate(Resources.Load("coinEff"), col.transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
        if (col.gameObject.tag == "bigcoin") {
            // bigcoin adds 50 times SpawmBoss.countboss, so 150 when countboss is 3.
            PlayerPrefs.SetFloat("gold", (PlayerPrefs.GetFloat("gold") + 50 * SpawmBoss.countboss));
            lbGold.text = PlayerPrefs.GetFloat("gold") + "";
            Instantiate(Resources.Load("coinEff"), col.transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
    }

    #region Spine
    public void MyStartListener(Spine.AnimationState state, int trackIndex) {

    }
    public void MyEndListener(Spine.AnimationState state, int trackIndex) {

    }
    /// <summary>
    /// Runs on every Complete event. On track 0 it compares the current entry's text with the
    /// form-prefixed skill names, and acts only while _stt still shows that skill.
    /// </summary>
    public void MyLoopListener(Spine.AnimationState state, int trackIndex, int loopCount) {
        if (trackIndex == 0)
        {
            if (state.GetCurrent(trackIndex).ToString() == "norskill1" || state.GetCurrent(trackIndex).ToString() == "saiyanskill1")
            {
                // Sets the state to run at once, fires one projectile to the right at 20 units per
                // second, and restores the run animation 0.3 s later.
                if (_stt == status.skill1) {
                    CancelInvoke("BackToRun");
                    Invoke("BackToRun", .3f);
                    skill1.SetActive(false);
                    _stt = status.run;
                    GameObject skill = Instantiate(Resources.Load(_sai + "skill1"), skill1.transform.position, Quaternion.identity) as GameObject;
                    skill.GetComponent<Rigidbody2D>().velocity = Vector3.right * 20;
                    skill.name = _sai + "skill1";
                }
            }
        }
        if (trackIndex == 0)
        {
            if (state.GetCurrent(trackIndex).ToString() == "norskill2" || state.GetCurrent(trackIndex).ToString() == "saiyanskill2")
            {
                // Blocks lane moves, starts the burst coroutine, and ends it with BackToRun 1 s
                // later.
                if (_stt == status.skill2) {
                    _canMove = false;
                    Invoke("BackToRun", 1f);
                    StartCoroutine("skill2");
                }
            }
        }
        if (trackIndex == 0)
        {
            if (state.GetCurrent(trackIndex).ToString() == "norskill3" || state.GetCurrent(trackIndex).ToString() == "saiyanskill3")
            {
                // Spawns the skill3 object for 1.5 s and returns to run when it disappears.
                if (_stt == status.skill3) {
                    _canMove = false;
                    GameObject skill = Instantiate(Resources.Load(_sai + "skill3"), skill1.transform.position, Quaternion.identity) as GameObject;
                    skill.name = _sai + "skill3";
                    Destroy(skill, 1.5f);
                    Invoke("BackToRun", 1.5f);
                }
            }
        }
    }
    #endregion

}

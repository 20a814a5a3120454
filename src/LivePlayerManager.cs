/*
 * Runs one networked player avatar. It tracks health and stamina, movement speed by weapon and
 * ground, parachute landing and fall damage, damage and death, weapon switching, the view cone and
 * the camera offset. Awake and Start wire up components, and give the owning client its joysticks,
 * audio listener and aim line. Update runs every frame; owner-only steps handle falls, the aim
 * line, defence, speed, out-of-circle drain and movement sync. Damage arrives through the RPCs or
 * BeHit and can end in Death. OnPhotonSerializeView copies the owner's health, stamina, equipment
 * state, death flag and grounded flag to the other clients.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class LivePlayerManager : Photon.PunBehaviour, IPunObservable
    {


        /// <summary>
        /// Only the owning client instantiates this UI, and only when it is assigned.
        /// </summary>
        [Tooltip("头顶UI")]
        public GameObject PlayerUiPrefab;

        [Tooltip("血量")]
        public float Health;

        [Tooltip("体力")]
        public float Strength;

        [Tooltip("The local player instance. Use this to know if the local player is represented in the Scene")]
        public static GameObject LocalPlayerInstance;

        [HideInInspector]
        public LiveAnimation _liveAnimation;

        [HideInInspector]
        public LiveAudio _liveAudio;

        [HideInInspector]
        public LivePropsManager _livePropsManager;

        [Tooltip("死亡状态")]
        public bool isDeath;//死亡状态

        /// <summary>
        /// Incremented once per Death; ReLive does not reset it.
        /// </summary>
        internal int deathCount;

        [Tooltip("武器列表")]
        public GameObject[] WeaponsList;//武器

        #region  View

        /// <summary>
        /// Receives the per-frame movement vector in ApplySynchronizedValues.
        /// </summary>
        private PhotonTransformView m_TransformView;//同步父对象

        /// <summary>
        /// Found only on the owning client in SetFieldView, so the ViewMove methods work only
        /// there.
        /// </summary>
        Transform modelRoot;

        Transform viewMesh;

        private bool autoAttack;//自动攻击

        /// <summary>
        /// Null until SetCurrWeapon runs in the owner's Start; SetLine and SetPlayerView
        /// dereference it.
        /// </summary>
        LiveWeaponBase currWeapon;

        /// <summary>
        /// The fist weapon; used whenever a weapon is cleared, picked again or dropped.
        /// </summary>
        LiveWeaponBase baseWeapon;

        MeshRenderer shadowsMR;

        bool shadowsIsTween;

        

        #endregion

        #region  弓箭相关
        /// <summary>
        /// Found only on the owner; SetLine shows it while lineTime is not negative.
        /// </summary>
        private LineRenderer line;

        /// <summary>
        /// Countdown in server delta seconds, set through SetLineTime.
        /// </summary>
        private float lineTime;
        #endregion

        /// <summary>
        /// Countdown during which defValue uses defValueMin; once it goes negative, defValueMax is
        /// used.
        /// </summary>
        private float defTime;

        /// <summary>
        /// Multiplies weapon damage in the weapon-scaled BeHit.
        /// </summary>
        private float defValue;

        private CharacterController cc;

        /// <summary>
        /// Stays active until the first grounded frame; while it is active and airborne, speed is
        /// three times the base.
        /// </summary>
        private GameObject parachute;

        /// <summary>
        /// On the owner this holds the previous frame's cc.isGrounded, because FallControl reads it
        /// before it is updated; on other clients it comes from the stream.
        /// </summary>
        public bool playerIsGround;

        bool isFalling;

        Vector3 fallingPosi;

        /// <summary>
        /// Set by any hit and cleared by EatHealth; gates the countdown in LateUpdate.
        /// </summary>
        bool healthIsUp;

        bool isCheckPlugin;

        /// <summary>
        /// The last tag touched; speed is recomputed only when this tag changes.
        /// </summary>
        private string currGroundTag;

        /// <summary>
        /// 移动状态
        /// </summary>
        public EquipmentType currWeaponsState = EquipmentType.Sword;//装备类型

        /// <summary>
        /// 当前移动方向
        /// </summary>
        private Vector3 m_CurrentMovement;//当前移动方向
        private float moveSpeed;//移动速度
        /// <summary>
        /// The initial 5 is overwritten by ChangeDefaultSpeed; it drives the joystick speed and the
        /// movement vector.
        /// </summary>
        private float defaultSpeed = 5;
        /// <summary>
        /// Ground multiplier: 1 on Ground, 0.25 on RiverGround; any other tag keeps the previous
        /// value.
        /// </summary>
        private float moveGroundSpeedValue = 1;
        private float groundSpeedValue = 1;
        private float riverGroundSpeedValue = 0.25f;

        /// <summary>
        /// Target camera follow offset, with height from the weapon and a fixed -7 behind.
        /// </summary>
        Vector3 endOffsetPosi;

        /// <summary>
        /// Lerp factor that grows by 0.3 per second; SetPlayerView resets it to 0.
        /// </summary>
        private float speedMoveCamera;

        private float defValueMin = 1;//防御力

        private float defValueMax = 1;//防御力

        /// <summary>
        /// Seconds left before the LateUpdate check may fire; each hit resets it to 2.
        /// </summary>
        private float checkPluginTime = 1;

        public void Awake()
        {

            // Strength reads the same key, so both share one maximum.
            Health = ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
            Strength = ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];

            #region normal
            // Only the owner claims the static instance, the aim line and the audio listener, so
            // each scene has one active listener.
            if (photonView.isMine)
            {
                LocalPlayerInstance = this.gameObject;
                line = transform.Find("FX_Line").GetComponent<LineRenderer>();
                this.GetComponent<AudioListener>().enabled = true;
            }
            else
            {

            }
            #endregion

            // This adds FieldOfViewLive on the owner, which SetPlayerView later requires.
            SetFieldView();

            _liveAnimation = this.GetComponent<LiveAnimation>();

            _liveAudio = this.GetComponent<LiveAudio>();

            _livePropsManager = this.GetComponent<LivePropsManager>();
        }


        /// <summary>
        /// The owner gets a runtime FieldOfViewLive fed by the child View mesh; remote players only
        /// get a shader change.
        /// </summary>
        private void SetFieldView()
        {
            if (photonView.isMine)
            {//视野视图控制
                FieldOfViewLive fieldView = this.gameObject.AddComponent<FieldOfViewLive>();
                viewMesh = transform.FindChild("View");
                modelRoot = transform.Find("ModelRoot");
                fieldView.viewMeshFilter = viewMesh.GetComponent<MeshFilter>();
            }
            else
            { //视野次染材质
                GetComponent<LivePlayerFieldControl>().SetMatShader();
            }
        }



        public void Start()
        {

            m_TransformView = GetComponent<PhotonTransformView>();

            shadowsMR = transform.Find("ModelRoot/Shadows").GetComponent<MeshRenderer>();

            cc = GetComponent<CharacterController>();
            parachute = transform.Find("jiangluosan").gameObject;

            // The shadow stays hidden until landing; Update turns it on on the first grounded
            // frame.
            shadowsMR.gameObject.SetActive(false);

            if (PlayerUiPrefab != null)
            {

                if (photonView.isMine)
                {
                    // 创建头顶Gui
                    GameObject _uiGo = Instantiate(PlayerUiPrefab);

                    // Index 0 makes this the first sibling, so later siblings draw over it.
                    _uiGo.GetComponent<RectTransform>().SetSiblingIndex(0);

                    // RequireReceiver logs an error if no component on the UI handles SetTarget.
                    _uiGo.SendMessage("SetTarget", this, SendMessageOptions.RequireReceiver);

                    //更新玩家总数
                    ServiceManager.GetInsctance().GetService().UpdatePlayCountNameData(photonView.owner.NickName);

                    // The fist is both the fallback and the starting weapon; SetCurrWeapon then
                    // sets speed, view and animation.
                    baseWeapon = transform.Find("ModelRoot/WeaponFist").GetComponent<LiveWeaponBase>();
                    SetCurrWeapon(baseWeapon);

                    #region 虚拟按钮添加动作


                    // The joysticks move and turn this transform, and the camera follows it.
                    ETCInput.GetControlJoystick("MoveJoystick").axisX.directTransform = transform;
                    ETCInput.GetControlJoystick("MoveJoystick").axisY.directTransform = transform;
                    ETCInput.GetControlJoystick("MoveJoystick").cameraLookAt = transform;

                    ETCInput.GetControlJoystick("AttackJoystick").axisX.directTransform = transform;
                    ETCInput.GetControlJoystick("AttackJoystick2").axisX.directTransform = transform;

                    // Low gravity while parachuting; Update raises it to 9.2 on landing.
                    ETCInput.GetControlJoystick("MoveJoystick").axisX.gravity = 3.5f;

                    #endregion

                }
            }
            else
            {
                Debug.LogWarning("<Color=Red><b>Missing</b></Color> PlayerUiPrefab reference on player Prefab.", this);
            }


            currWeaponsState = EquipmentType.Sword;


        }
        /// <summary>
        /// Stepping from Ground onto RiverGround changes the multiplier from 1 to 0.25, so speed
        /// becomes LIVE_DEFAULT_MOVESPEED × weapon moveSpeedValue × 0.25.
        /// </summary>
        private void OnControllerColliderHit(ControllerColliderHit hit)
        {
            if (currGroundTag != hit.gameObject.tag)
            {
                if (hit.gameObject.tag == "Ground")
                {
                    moveGroundSpeedValue = groundSpeedValue;
                }
                else if (hit.gameObject.tag == "RiverGround")
                {
                    moveGroundSpeedValue = riverGroundSpeedValue;
                }

                // Before a weapon is set, currWeapon is null and ChangeDefaultSpeed uses a factor
                // of 1.
                ChangeDefaultSpeed(currWeapon);
            }
            currGroundTag = hit.gameObject.tag;
        }



        public void Update()
        {

            // Runs on every client; remote copies use the synced grounded flag.
            if (playerIsGround)
            { //当落到地面监控
                UpdateRunAudio();
                // Runs once, because the parachute is deactivated inside this block.
                if (parachute.activeInHierarchy)
                {
                    parachute.SetActive(false);
                    _liveAnimation.PlayUpGround();
                    ETCInput.GetControlJoystick("MoveJoystick").axisX.gravity = 9.2f;
                    // Recomputing here undoes the threefold parachute speed.
                    ChangeDefaultSpeed(currWeapon);
                    shadowsMR.gameObject.SetActive(true);
                }
            }
            else
            {
                if (!playerIsGround && parachute.activeInHierarchy)
                {//当有降落伞的时候
                    // Ignores the weapon and ground multipliers while the parachute is open.
                    defaultSpeed = ServiceDataManager.parameterDic["LIVE_DEFAULT_MOVESPEED"] * 3;
                }
            }

            if (photonView.isMine && !isDeath)
            {

                // Must run before playerIsGround is refreshed, so it compares last frame's
                // grounded state with this frame's.
                FallControl();

                // 处理本地用户输入
                playerIsGround = cc.isGrounded;

                //绘制线
                SetLine();

                //设置防御力
                SetDef();

                // 设置移动动画
                SetMoveSpeed();

                // With a maximum of 100, Health at or below 1 kills; this only applies while more
                // than one player is alive.
                if (Health <= 0.01f * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"] && LiveGameManager.Instance.playerLiveCount > 1)
                {//受毒圈伤害
                    Death("毒圈");
                }

                // Outside the circle the drain rate scales with index+1; at index 2 it is three
                // times the index-0 rate.
                if (Vector3.Distance(transform.position, PoisonCircleControl.Instance.maxCircle.transform.position) > PoisonCircleControl.Instance.maxCircle.radius && LiveGameManager.Instance.playerLiveCount > 1)
                {
                    if (Strength > 0)
                    {
                        Strength -= LiveGameManager.Instance.GetServerDeltaTime() * ServiceDataManager.parameterDic["LIVE_STRENGTH_VALUE"] * (PoisonCircleControl.Instance.index + 1) * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
                    }
                    else
                    {
                        Health -= LiveGameManager.Instance.GetServerDeltaTime() * ServiceDataManager.parameterDic["LIVE_HEALTH_VALUE"] * (PoisonCircleControl.Instance.index + 1) * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
                    }

                    // The flag is rewritten every frame, so it clears as soon as the player is
                    // back inside.
                    Camera.main.GetComponent<LiveCameraControl>().isShowBoold = true;
                }
                else
                {
                    Camera.main.GetComponent<LiveCameraControl>().isShowBoold = false;
                }

                // Both branches run the same steps, so movement sync continues at zero health.
                if (Health > 0)
                {
                    // 更新摄像机偏移
                    UpdateCameraOffset();

                    // 应用同行更新的值
                    ApplySynchronizedValues(ETCInput.GetAxis("Horizontal"), ETCInput.GetAxis("Vertical"));

                }
                else
                {
                    ///当死亡时，更新同步位置
                    // 更新摄像机偏移
                    UpdateCameraOffset();

                    // 应用同行更新的值
                    ApplySynchronizedValues(ETCInput.GetAxis("Horizontal"), ETCInput.GetAxis("Vertical"));

                }

            }
        }

        #region  降落

        /// <summary>
        /// A fall starts when last frame was grounded and this frame is not. It ends after two
        /// grounded frames in a row. A drop of 11 deals (11−9)×0.15 = 0.3, which is 30% of maximum
        /// health; a drop of 19 deals 1.5, which kills.
        /// </summary>
        private void FallControl()
        {
            if (!cc.isGrounded && playerIsGround && !isFalling)
            {
                isFalling = true;
                fallingPosi = transform.position;
                _liveAnimation.PlayFall();
            }
            if (cc.isGrounded && playerIsGround && isFalling)
            {
                isFalling = false;
                Debug.Log("落地" + (fallingPosi.y - transform.position.y));
                float value = fallingPosi.y - transform.position.y;
                if (value > 9)
                {//降落伤害
                    // The player's own nickname is passed as the killer.
                    BeHit((value - 9) * 0.15f, photonView.owner.NickName);
                }
                _liveAnimation.PlayFallEnd();
            }
        }

        #endregion

        #region  LateUpdate

        /// <summary>
        /// About 2 seconds after a hit, if ping is below 100 and Health is still exactly full,
        /// isCheckPlugin is set and the check stops for good.
        /// </summary>
        void LateUpdate()
        {
            if (healthIsUp && !isCheckPlugin)
            {
                checkPluginTime -= Time.deltaTime;
                if (checkPluginTime <= 0 && PhotonNetwork.GetPing() < 100 && Health == ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"])
                {//一滴没扣
                    isCheckPlugin = true;
                }
            }
        }


        #endregion

        #region  防御力处理
        /// <summary>
        /// defTime starts at 0, so the first frame uses defValueMin before the countdown goes
        /// negative.
        /// </summary>
        void SetDef()
        {
            if (defTime >= 0)
            {
                defValue = defValueMin;
                defTime -= LiveGameManager.Instance.GetServerDeltaTime();
            }
            else
            {
                defValue = defValueMax;
            }
        }

        /// <summary>
        /// Only the minimum factor changes; defValueMax stays 1 in this class.
        /// </summary>
        public void SetDefTime(float stayTime, float min)
        {
            defTime = stayTime;
            defValueMin = min;
        }
        public float GetDefTime()
        {
            return defTime;
        }
        #endregion


        #region 滑轨绘制

        /// <summary>
        /// The ray hits layer 13 only; the line ends at the hit distance along its local z,
        /// otherwise at the full shootDistance.
        /// </summary>
        private void SetLine()
        {
            if (lineTime >= 0)
            {
                if (!line.gameObject.activeInHierarchy)
                {
                    line.gameObject.SetActive(true);
                }

                lineTime -= LiveGameManager.Instance.GetServerDeltaTime();

                RaycastHit hit;

                if (Physics.Raycast(line.transform.position, line.transform.forward, out hit, currWeapon.shootDistance, 1 << 13))
                {
                    Debug.Log(hit.collider.gameObject);
                    line.SetPosition(1, new Vector3(0, 0, hit.distance));
                }
                else
                {
                    line.SetPosition(1, new Vector3(0, 0, currWeapon.shootDistance));
                }
            }
            else
            {
                if (line.gameObject.activeInHierarchy)
                {
                    line.gameObject.SetActive(false);
                }
            }
        }

        public void SetLineTime(float showTime)
        {
            lineTime = showTime;
        }
        public float GetLineTime()
        {
            return lineTime;
        }
        #endregion

        

        #region  角色移动控制

        /// <summary>
        /// 按方向键时应用输入的值
        /// </summary>
        /// <param name="horizontal"></param>
        /// <param name="vertical"></param>
        private void ApplySynchronizedValues(float horizontal, float vertical)
        {

            // Axis values times defaultSpeed give units per second; y stays 0.
            m_CurrentMovement.x = horizontal * defaultSpeed;
            m_CurrentMovement.z = vertical * defaultSpeed;

            //同步怪的值
            m_TransformView.SetSynchronizedValues(m_CurrentMovement, 0);
        }
        
        /// <summary>
        /// 移动速度设置
        /// </summary>
        private void SetMoveSpeed()
        {
            ETCInput.GetControlJoystick("MoveJoystick").axisX.speed = defaultSpeed;
            ETCInput.GetControlJoystick("MoveJoystick").axisY.speed = defaultSpeed;

            // Sum of absolute axes, from 0 to 2; animation only updates while grounded.
            float speedV = Mathf.Abs(ETCInput.GetAxis("Horizontal")) + Mathf.Abs(ETCInput.GetAxis("Vertical"));

            if (cc.isGrounded)
            {
                _liveAnimation.PlayMove(speedV);
            }
        }

        #endregion

        #region  角色被攻击

        /// <summary>
        /// Both RPCs route to the weapon-scaled BeHit on the receiving client.
        /// </summary>
        [PunRPC]
        public void RPCBeHit(float hitValue, int weaponLevel, string shootPlayerName)
        {//被攻击
            BeHit(hitValue, weaponLevel, shootPlayerName);
        }
        [PunRPC]
        public void RPCBeHitMove(float hitValue, int weaponLevel, string shootPlayerName, Vector3 hitPosi)
        {//被攻击
            BeHit(hitValue, weaponLevel, shootPlayerName);
        }


        /// <summary>
        /// 武器伤害值
        /// </summary>
        /// <param name="hitValue"></param>
        /// <param name="weaponLevel"></param>
        /// <param name="shootPlayerName"></param>
        public void BeHit(float hitValue, int weaponLevel, string shootPlayerName)
        {
            _liveAnimation.PlayBeHit();

            hitValue = LiveWeaponCalc.GetHitValue(weaponLevel, hitValue);

            if (!isDeath)
            {
                Health -= hitValue * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"] * (1 - GetDef()) * defValue;
            }

            if (Health <= 0.01f * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"])
            {//掉血完毕
                // Death ignores repeat calls, so this may run again after death.
                Death(shootPlayerName);
            }
            healthIsUp = true;
            // Restarts the LateUpdate countdown.
            checkPluginTime = 2;

            // Any prop in use is interrupted by the hit.
            _livePropsManager.EndUse();
        }

        /// <summary>
        /// 伤害值直接传入
        /// </summary>
        /// <param name="hitValue"></param>
        /// <param name="shootPlayerName"></param>
        public void BeHit(float hitValue,string shootPlayerName)
        {
            _liveAnimation.PlayBeHit();

            if (!isDeath)
            {
                Health -= hitValue * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
            }

            if (Health <= 0.01f * ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"])
            {//掉血完毕
                Death(shootPlayerName);
            }
            healthIsUp = true;
            checkPluginTime = 2;

            _livePropsManager.EndUse();
        }

        /// <summary>
        /// Body armour always counts; head armour is added only with probability defChance on each
        /// hit. With body 0.3 and head 0.2, the result is 0.3 or 0.5.
        /// </summary>
        private float GetDef()
        {
            float itemValue = 0;

            if (_livePropsManager.bodyDef!=null)
            {
                itemValue = _livePropsManager.bodyDef.defValue;
            }
            if (_livePropsManager.headDef != null)
            {
                if (Random.value <_livePropsManager.headDef.defChance)
                {
                    itemValue += _livePropsManager.headDef.defValue;
                }
            }
            

            return itemValue;
        }

        /// <summary>
        /// 死亡
        /// </summary>
        private void Death(string killName)
        {
            if (!isDeath)
            {
                isDeath = true;
                // Zeroed speed holds because SetMoveSpeed only runs while isDeath is false.
                ETCInput.GetControlJoystick("MoveJoystick").axisX.speed = 0;
                ETCInput.GetControlJoystick("MoveJoystick").axisY.speed = 0;

                _liveAnimation.PlayDeath();

                deathCount++;

                // Props drop on whichever client runs this.
                GetComponent<LivePropsManager>().DropAllPropControl();

                if (photonView.isMine)
                {
                    LiveGameManager.Instance.isGameOver = true;
                    LiveGameManager.Instance.SetKillName(killName, photonView.owner.NickName);

                    // Only the master spawns the crate, at the death position.
                    photonView.RPC("CreateWoodCase", PhotonTargets.MasterClient, transform.position,transform.rotation);
                }
            }
        }

        [PunRPC]
        void CreateWoodCase(Vector3 createPosi, Quaternion qua)
        {
            // As a scene object, the crate belongs to the room rather than to a player.
            PhotonNetwork.InstantiateSceneObject("Net_Other/WoodCase", createPosi, qua, 0, null);
        }

        /// <summary>
        /// 只针对于免费复活
        /// </summary>
        public void ReLive()
        {
            if (isDeath)
            {
                isDeath = false;

                // Both refill to full; the next Update's SetMoveSpeed restores joystick speed.
                Health = ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
                Strength = ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];

                _liveAnimation.PlayRelive();
            }
        }

        #endregion

        #region  武器切换控制

        /// <summary>
        /// 获取当前使用的武器
        /// </summary>
        /// <returns></returns>
        public LiveWeaponBase GetCurrWeapon()
        {
            return currWeapon;
        }

        /// <summary>
        /// 设置当前使用的武器
        /// </summary>
        /// <param name="liveWeaponBase"></param>
        public void SetCurrWeapon(LiveWeaponBase liveWeaponBase)
        {
            // Passing null or the current weapon switches back to the fist.
            if (liveWeaponBase == null || liveWeaponBase ==currWeapon)
            {//当过来的武器和原来的武器相同时，需要更换新武器
                liveWeaponBase = baseWeapon;
            }

            // Runs before currWeapon changes, using the incoming weapon.
            ChangeDefaultSpeed(liveWeaponBase);

            // The fist (id "1000") is never hidden or destroyed.
            if (currWeapon != null && currWeapon.weaponId!="1000")
            {//原武器设置激活
                switch (currWeapon.equipmentType)
                {
                    case EquipmentType.Sword:
                        currWeapon.photonView.RPC("SetWeaponActiveRPC", PhotonTargets.All, false);
                        break;
                    case EquipmentType.Gun:
                        currWeapon.photonView.RPC("SetWeaponActiveRPC", PhotonTargets.All, false);
                        break;
                    case EquipmentType.Throwing:
                        //如果是投掷武器，使用后，快速更换现有武器,除了使用拳头
                        if (liveWeaponBase != baseWeapon)
                        {
                            currWeapon.photonView.RPC("MasterDestory", PhotonTargets.MasterClient);
                        }
                        break;
                    default:
                        break;
                }
            }

            currWeapon = liveWeaponBase;

            // Must follow the assignment, because it reads currWeapon.
            SetPlayerView();

            _liveAnimation.PlayChangeWeapon(currWeapon.animatorWeaponType);

            if (currWeapon.weaponId!="1000")
            {//设置新武器激活

                currWeapon.photonView.RPC("SetWeaponActiveRPC", PhotonTargets.All, true);
            }
        }


        /// <summary>
        /// 更改默认包裹速度
        /// </summary>
        private void ChangeDefaultSpeed(LiveWeaponBase liveWeaponBase)
        {
            float speed = 1;

            if (liveWeaponBase!=null)
            {
                speed = liveWeaponBase.moveSpeedValue;
            }

            // Base 5, weapon 0.8 and river 0.25 give a speed of 1.
            defaultSpeed = ServiceDataManager.parameterDic["LIVE_DEFAULT_MOVESPEED"] * speed * moveGroundSpeedValue;
        }


        public void ReloadBullte()
        {
            // StartUse reports whether prop "0003" could be used; if not, only a local sound
            // plays.
            bool value = _livePropsManager.StartUse("0003");

            if (value)
            {
                photonView.RPC("PlayReloadButtle", PhotonTargets.All);
            }
            else
            {
                _liveAudio.PlayNeedReloadButtle();
            }
        }

        public void DropCurrWeapon(LiveWeaponBase dropWeapon)
        {
            // Drops of anything other than the current weapon change nothing here.
            if (dropWeapon == currWeapon)
            {
                currWeapon = baseWeapon;
                ChangeDefaultSpeed(currWeapon);
                SetPlayerView();
                _liveAnimation.PlayChangeWeapon(currWeapon.animatorWeaponType);
            }
        }

        #endregion

        #region  功能物品处理

        public void EatHealth(float value)
        {
            //血量回满
            if (!isDeath)
            {
                // Refills fully whatever value is given; clearing healthIsUp stops the LateUpdate
                // check.
                Health = ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
                healthIsUp = false;
            }
            
        }

        public void EatStrength(float value)
        {
            //体力回满
            Strength = ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"]; ;
        }

        #endregion

        #region  视野绘制

        /// <summary>
        /// 设置视野区域
        /// </summary>
        public void SetPlayerView()
        {
            FieldOfViewLive fieldView =this.gameObject .GetComponent<FieldOfViewLive>();
            // Radius, angle and height come from LiveWeaponCalc, using the weapon level.
            fieldView.InitProp(LiveWeaponCalc.GetFieldViewRadius(currWeapon.weaponLevel, currWeapon.fieldViewRadius),
                                                      LiveWeaponCalc.GetFieldViewAngle(currWeapon.weaponLevel, currWeapon.fieldViewAngle));

            endOffsetPosi = new Vector3(0, LiveWeaponCalc.GetFieldViewHeigh(currWeapon.weaponLevel, currWeapon.fieldViewHeigh), -7);

            // Restarts the camera approach toward the new offset.
            speedMoveCamera = 0;
        }


        /// <summary>
        /// The lerp factor grows each frame, so the approach speeds up; after about 3.3 seconds it
        /// reaches 1, the offset snaps to the target, and updates stop.
        /// </summary>
        void UpdateCameraOffset()
        {
            if (speedMoveCamera < 1)
            {
                speedMoveCamera += Time.deltaTime * 0.3f;

                ETCInput.GetControlJoystick("MoveJoystick").followOffset = Vector3.Lerp(ETCInput.GetControlJoystick("MoveJoystick").followOffset, endOffsetPosi, speedMoveCamera);
            }
        }

        public void ViewMoveLeft()
        {
            if (cc.isGrounded)
            {
                // Tilts the model 40° on z and slides the view mesh over 0.3 seconds; ignored
                // while airborne.
                modelRoot.DOLocalRotate(new Vector3(0, 0, 40), 0.3f);
                viewMesh.DOLocalMoveX(-1.2f, 0.3f);
            }
        }

        public void ViewMoveRight()
        {
            if (cc.isGrounded)
            {
                modelRoot.DOLocalRotate(new Vector3(0, 0, -40), 0.3f);
                viewMesh.DOLocalMoveX(1.2f, 0.3f);
            }
        }

        public void ViewMoveBack()
        {
            if (cc.isGrounded)
            {
                modelRoot.DOLocalRotate(new Vector3(0, 0, 0), 0.3f);
                viewMesh.DOLocalMoveX(0, 0.3f);
            }
        }

        private void UpdateRunAudio()
        {
            if (_liveAnimation.IsRun() && !isDeath)
            {
                // Passes the current speed so the run sound can depend on it.
                _liveAudio.PlayRunAudio(defaultSpeed);
            }
        }

        #endregion


        /// <summary>
        /// 获取动画是否待机
        /// </summary>
        /// <returns></returns>
        public bool GetAnimatorIsIdle()
        {
            return _liveAnimation.IsIdle();
        }

        /// <summary>
        /// 是否自动攻击
        /// </summary>
        /// <returns></returns>
        public bool CanAutoAttack()
        {
            return autoAttack;
        }
        /// <summary>
        /// 设置自动攻击状态
        /// </summary>
        /// <param name="value"></param>
        public void SetAutoAttack(bool value)
        {
            //设置自动攻击
            autoAttack = value;

        }


        #region IPunObservable implementation


        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Write and read order must match exactly, field by field.
            if (stream.isWriting)
            {

                stream.SendNext(Health);
                stream.SendNext(Strength);
                stream.SendNext(currWeaponsState);
                stream.SendNext(isDeath);
                stream.SendNext(playerIsGround);
            }
            else
            {
                Health = (float)stream.ReceiveNext();
                Strength = (float)stream.ReceiveNext();
                currWeaponsState = (EquipmentType)stream.ReceiveNext();
                isDeath = (bool)stream.ReceiveNext();
                playerIsGround = (bool)stream.ReceiveNext();
            }
        }

        #endregion
    }

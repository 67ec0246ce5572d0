/*
 * Runs one driving session on top of CarGameManager. Awake and Start set up input, camera range,
 * climate and the world map, and Update waits for IWManager to report ready before it resolves a
 * spawn point and spawns the player's vehicle once. IWManager events for cell changes, route
 * updates and reached targets drive the navigation arrows, the route-distance label and the saved
 * spawn cell. Jobs, fuel, tolls and roadside help go through APIManager requests. Their callbacks
 * update the shared _job, the funds and the vehicle state, usually inside an overlay fade cycle
 * that first re-centres the world origin. Quitting, pausing and changing maps serialize the
 * vehicle into GameData and save it through the local player object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CTSGameManager : CarGameManager
{
    /// <summary>
    /// Indexed by the integer value of Globals.InputModeType, so the array order must follow the
    /// enum order. When no gamepad is connected, only the entry that matches _local.InputMode stays
    /// active.
    /// </summary>
    public PlayerInput[] PlayerInput;
    public GameObject LightCargoPrefab;
    /// <summary>
    /// Used in place of the profile's gearbox only when the session is not real gameplay.
    /// </summary>
    public GearboxType TestGearbox;
    public SSNotification Notification;
    /// <summary>
    /// Scene name that is loaded additively once the world is ready and traffic is enabled.
    /// OnAutoLowQuality unloads it again.
    /// </summary>
    public string TrafficLevel;

    /// <summary>
    /// Pool of inactive objects keyed by strings such as "t|&lt;trailerType&gt;|&lt;prefabIdx&gt;",
    /// "t|-1" and "c|&lt;cargoId&gt;". CreateCacheObject takes objects out of it and
    /// ReleaseCacheObject puts them back.
    /// </summary>
    protected Dictionary<string, BetterList<GameObject>> _objectCache = new Dictionary<string, BetterList<GameObject>>();

    /// <summary>
    /// Time.time is scaled, so the play time computed from this in OnQuit_Yes leaves out the
    /// stretches when ShowQuitConfirm had timeScale at 0.
    /// </summary>
    protected float _gameStartTime;
    protected Transform _spawnPoint;

    protected vp_Timer _fadeInTimer;

    // ui
    protected GameMenuHelper _gmh;

    // input
    protected VehicleInputManager _vim;

    // cell manager
    protected IWManager _iw;
    /// <summary>
    /// Stays false until IWManager.IsReady() first returns true. Vehicle spawning and the minimap
    /// both wait on it.
    /// </summary>
    protected bool _managerready;
    /// <summary>
    /// Stays true until some route is set. The first OnIWCellChanged uses it to route automatically
    /// to the nearest pickup. Spawning with cargo, or any navigation call, clears it so that
    /// automatic routing is skipped.
    /// </summary>
    protected bool _spawnNavigate = true;
    /// <summary>
    /// One-shot guard for the out-of-fuel message. Update clears it when the message appears, and
    /// the help callbacks read it to choose between moving the vehicle and only refuelling. They
    /// also set it back to true.
    /// </summary>
    protected bool _checkFuel = true;

    // api
    protected APIManager _api;

    // job
    protected Job _job;

    // other
    protected IWDirection _activeCellEntry;

    // stats
    protected Stats _stats;


    /// <summary>
    /// Remembers the HUD objects that OnAdjustSeat hid because they were active, so that
    /// OnAdjustSeatCompleted re-enables only those.
    /// </summary>
    private Dictionary<GameObject, bool> _uistate = new Dictionary<GameObject, bool>();
    /// <summary>
    /// The gate most recently reported by OnTollGate. The toll payment and ad callbacks read it
    /// after their server round trip.
    /// </summary>
    private IWTollGate _iwTollGate;


    /// <summary>
    /// Looks up the APIManager on this GameObject on first use and caches it in _api. Several
    /// methods read _api directly, so they depend on this getter having run at least once.
    /// </summary>
    public APIManager Api
    {
        get
        {
            if(_api == null)
            {
                _api = GetComponent<APIManager>();
            }
            return _api;
        }
    }

    public VehicleInputManager VIM
    {
        get
        {
            return _vim;
        }
    }

    /// <summary>
    /// Created lazily on the active profile the first time it is read, and stamped with the current
    /// vehicle id. Later reads return the same record, so every job, quit and help event in the
    /// session adds to one entry.
    /// </summary>
    public Stats Stats
    {
        get
        {
            if(_stats == null)
            {
                _stats = global::LocalPlayer.Instance().ActiveProfile.AddStats();
                _stats.VehicleId = _local.VehicleID;
            }
            return _stats;
        }
    }


    /// <summary>
    /// Start runs after Awake has copied the vehicle id. It hooks the HUD buttons, schedules the
    /// first fade-in, subscribes to IWManager and climate events, sets the time of day and starts
    /// loading the world map. The vehicle itself is spawned later in Update.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        _iw = IWManager.Instance;
        _gameStartTime = Time.time;

        // A non-empty first joystick name counts as a connected gamepad. A hidden object with
        // GamepadPlayerInput is created and every on-screen PlayerInput object is deactivated.
        string[] joystick = Input.GetJoystickNames();
        if(joystick.Length > 0 && joystick[0].Length > 0)
        {
            GameObject go = new GameObject("__gamepad__");
            go.hideFlags = HideFlags.HideAndDontSave;
            _gamepadInput = go.AddComponent<GamepadPlayerInput>();

            // destroy playerinput scripts
            for (int i = 0; i < PlayerInput.Length; ++i)
            {
                PlayerInput p = PlayerInput[i];
                p.gameObject.SetActive(false);
            }
        }
        else
        {
            // enable proper playerinput script
            for (int i = 0; i < PlayerInput.Length; ++i)
            {
                PlayerInput p = PlayerInput[i];
                p.gameObject.SetActive((Globals.InputModeType)i == _local.InputMode);
            }
        }

        // Normal and high quality use a 260-unit far clip. Low quality uses
        // GetLowQualityCameraFarClip (125 here) and asset quality 1.
        if(_local.GameQuality != Quality.eLow)
        {
            MainCamera.farClipPlane = 260f;
        }
        else
        {
            MainCamera.farClipPlane = GetLowQualityCameraFarClip();
            _iw.AssetQuality = 1;
        }

        PerfStats.ShowStats = Globals.ShowFPS;
        PerfStats.StatsLabel.gameObject.SetActive(Globals.ShowFPS);

        UIHelper.Instance.Clear();

        // init gui
        _gmh = GameMenuHelper.Instance;
        if (_gmh != null)
        {
            // Beta builds rewire the dev button: its earlier listeners are cleared and it toggles
            // rain through OnStartRain. Other builds hide it together with the debug label.
            if(Globals.Beta)
            {
                _gmh.DevCompleteMission.onClick.Clear();
                _gmh.DevCompleteMission.onClick.Add(new EventDelegate(OnStartRain));
                UIHelper.Instance.Add(_gmh.DevCompleteMission);
            }
            _gmh.DevCompleteMission.gameObject.SetActive(Globals.Beta);
            _gmh.Debug.gameObject.SetActive(Globals.Beta);

            // These handlers are added here. The same buttons are registered with UIHelper only in
            // OnInitialFadeIn, after the first fade.
            _gmh.ExitButton.onClick.Add(new EventDelegate(OnExitButton));
            _gmh.QuitYes.onClick.Add(new EventDelegate(OnQuit_Yes));
            _gmh.QuitNo.onClick.Add(new EventDelegate(OnQuit_No));
            _gmh.QuitApp.onClick.Add(new EventDelegate(OnQuitApp));
            _gmh.DriverCamera.onClick.Add(new EventDelegate(ChangeCamera));
            _gmh.Trailer.onClick.Add(new EventDelegate(OnTrailerBtn));
            _gmh.FuelBtn.onClick.Add(new EventDelegate(OnFuelStationBtn));
            _gmh.TollBtn.onClick.Add(new EventDelegate(OnTollGateBtn));
            _gmh.GPS.onClick.Add(new EventDelegate(OnOpenGPSBtn));
            _gmh.CruiseControl.onClick.Add(new EventDelegate(OnCruiseControl));
            _gmh.HelpButton.onClick.Add(new EventDelegate(OnHelp));
            _gmh.Wipers.onClick.Add(new EventDelegate(OnWipersButton));
            _gmh.Headlights.onClick.Add(new EventDelegate(ChangeHeadlights));
            _gmh.HeadlightBeam.onClick.Add(new EventDelegate(ChangeBeam));
            _gmh.DitchCargo.onClick.Add(new EventDelegate(OnDitchCargo));
            _gmh.HandBrake.onClick.Add(new EventDelegate(OnHandBrake));
            _gmh.OperateAxle.onClick.Add(new EventDelegate(OnOperateAxle));
            _gmh.AdjustSeatBtn.onClick.Add(new EventDelegate(OnAdjustSeat));
        }

        // A change of 0 only refreshes the funds label and plays its scale tween.
        UpdateFunds(0);

        // start game
        OverlayManager.Instance.SetBlack();

        _fadeInTimer = vp_Timer.In(1f, delegate ()
        {
            OverlayManager.Instance.DoFadeIn(OnInitialFadeIn);
        });

        // In real gameplay the profile's vehicle becomes the one to spawn. Otherwise Awake has
        // already copied LocalTestVehicle into _local.VehicleID, so in both cases the two ids
        // agree.
        if(_local.RealGameplay)
        {
            LocalTestVehicle = _local.VehicleID;
        }


        // callbacks
        _iw.OnPathUpdated += OnIWPathUpdated;
        _iw.OnTargetReached += OnIWTargetReached;
        _iw.OnCellChanged += OnIWCellChanged;
        _iw.OnNextTarget += OnIWNextTarget;

        IWClimate.Instance.RainCallback += OnRainStateChanged;

        // Adds the real time elapsed since the saved start, in day lengths, to the saved time of
        // day and keeps only the fraction. Example: TimeOfDay 0.8, 240 s elapsed, DayLength 600
        // gives 0.8 + 0.4 = 1.2, which becomes 0.2.
        float td = _local.TimeOfDay + (Time.realtimeSinceStartup - _local.TimeStart) / _local.DayLength;
        td -= Mathf.FloorToInt(td);
        // Rain is allowed only when RainMode is 0.
        IWClimate.Instance.CanRain = _local.RainMode == 0;
        // Day/night type 0 runs the cycle with the profile's day length. Types 1 and 2 pin the
        // clock at 0.5 and 0, and any other type starts from the computed td. Every type other
        // than 0 gets a day length of 100001.
        IWClimate.Instance.DayLength = _local.DayNightType == 0 ? _local.DayLength : 100001;
        if(_local.DayNightType == 0)
        {
            IWClimate.Instance.SetTime(td);
        }
        else if(_local.DayNightType == 1)
        {
            IWClimate.Instance.SetTime(0.5f);
        }
        else if (_local.DayNightType == 2)
        {
            IWClimate.Instance.SetTime(0f);
        }
        else
        {
            IWClimate.Instance.SetTime(td);
        }

        // If no vehicle data is found, nothing is loaded here. Otherwise the vehicle's saved snow
        // and outside flags set the climate before the map loads.
        VehicleProperties vp = GameData.GetVehicle(LocalTestVehicle);
        if(vp)
        {
            IWClimate.Instance.SetState(vp.Snow, vp.Outside);
            string mapname = _iw.SavePath;
            // The map defaults to _iw.SavePath. A vehicle with a WorldMap loads
            // "Assets/Maps/<WorldMap>" instead. If its spawn cell key "x_y" has x at or below
            // -160, the map name is forced to SouthAmerica.json first. Example: spawn "-170_4
            // IWEast" gives x = -170, so that map is chosen.
            if(!string.IsNullOrEmpty(vp.WorldMap))
            {
                string spawncell;
                IWDirection spawnentry;
                if(!string.IsNullOrEmpty(vp.SpawnCell) && ParseSpawn(vp.SpawnCell, out spawncell, out spawnentry))
                {
                    int sep = spawncell.IndexOf("_");
                    if(sep >= 0)
                    {
                        int idxx = int.Parse(spawncell.Substring(0, sep));
                        int idxy = int.Parse(spawncell.Substring(sep + 1));
                        if(idxx <= -160)
                        {
                            vp.WorldMap = "SouthAmerica.json";
                        }
                    }
                }
                mapname = "Assets/Maps/" + vp.WorldMap;
            }
            _iw.LoadWorld(mapname);
        }
    }

    /// <summary>
    /// Api is read before base.Awake so that _api is already filled for Update, HandleResponseError
    /// and the toll and help code, which use the field directly.
    /// </summary>
    protected override void Awake()
    {
        APIManager api = Api; // leave this here for initial value

        base.Awake();

        // check if real gameplay
        if(!_local.RealGameplay)
        {
            // Outside real gameplay, the test vehicle replaces the profile vehicle, so every
            // GameData.GetVehicle(_local.VehicleID) call in this class reads the test vehicle.
            _local.VehicleID = LocalTestVehicle;
        }

        UIHelper.Instance.Clear();
    }

    protected override void Update()
    {
        base.Update();

        // LocalTestVehicle is reset to -1 before spawning, so the spawn happens once. This check
        // comes before the readiness check below, so the vehicle spawns on the frame after
        // _managerready is set.
        if(_managerready && LocalTestVehicle != -1)
        {
            int vidx = LocalTestVehicle;
            LocalTestVehicle = -1;
            SpawnLocalVehicle(vidx);
        }

        // Escape toggles the quit dialog: it closes the dialog if it is open and opens it
        // otherwise.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(_gmh.QuitConfirm.activeSelf)
            {
                OnQuit_No();
            }
            else
            {
                ShowQuitConfirm();
            }
        }

        // On the first frame the world is ready, PrepareGameplay sets up the spawn through
        // GetSpawnPoint. The traffic scene is then loaded additively if the profile allows
        // traffic.
        if(!_managerready && IWManager.Instance.IsReady())
        {
            _managerready = true;
            PrepareGameplay();
            if(_local.Traffic && !string.IsNullOrEmpty(TrafficLevel))
            {
                SceneManager.LoadSceneAsync(TrafficLevel, LoadSceneMode.Additive);
            }
        }

        // The out-of-fuel prompt appears once, and only with the tank at exactly 0, speed under
        // 0.1 and no overlay playing. Its button opens the help flow, which sets _checkFuel back
        // to true.
        if(_checkFuel && _vim && _vim.GetFuelLevel() == 0 && Mathf.Abs(_vim.Velocity) < 0.1f && !OverlayManager.Instance.IsPlaying())
        {
            _checkFuel = false;

            MessageManager.Instance.AddMessage("You have no fuel, call for help!", "Info", delegate
            {
                OnHelp();
            });
        }

        // The network indicator shows while the API has waited more than 1 second, or while N is
        // held.
        _gmh.Network.SetActive(_api.WaitTime > 1f || Input.GetKey(KeyCode.N));
    }


    // object cache methods
    public GameObject CreateCacheObject(string key, GameObject prefab, Vector3 pos, Quaternion rot)
    {
        // Reuses a pooled object for the key when one is available. A new one is instantiated from
        // prefab only when the key's list is empty, and is then taken back out straight away. The
        // object is moved to pos and rot and activated. Prefab variants therefore need distinct
        // keys, which is why SpawnTrailer includes the prefab index.
        if(!_objectCache.ContainsKey(key))
        {
            _objectCache.Add(key, new BetterList<GameObject>());
        }

        BetterList<GameObject> list = _objectCache[key];
        if(list.Count == 0)
        {
            list.Add((GameObject)Instantiate(prefab, pos, rot));
        }

        GameObject go = list.Pop();
        go.transform.position = pos;
        go.transform.rotation = rot;
        go.SetActive(true);

        return go;
    }

    public void ReleaseCacheObject(string key, GameObject obj)
    {
        // Null objects are ignored. The object is deactivated and unparented before pooling, so it
        // no longer moves with, or is destroyed with, whatever it was attached to, such as a
        // trailer holding cargo.
        if(obj == null)
        {
            return;
        }

        obj.SetActive(false);
        obj.transform.parent = null;

        if(!_objectCache.ContainsKey(key))
        {
            _objectCache.Add(key, new BetterList<GameObject>());
        }

        _objectCache[key].Add(obj);
    }


    // callback methods
    private void OnIWCellChanged(object arg)
    {
        // The argument is {IWCell, TrafficWaypoint}. The entry side is the first direction,
        // checked East, West, North, South, where the cell has an exit and the waypoint is that
        // side's entry. If no side matches, _activeCellEntry and SpawnCell keep their previous
        // values.
        object[] oparr = arg as object[];
        IWCell c = oparr[0] as IWCell;
        TrafficWaypoint w = oparr[1] as TrafficWaypoint;

        string cell = c.GetKey();
        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);

        if(c.IsExit(IWDirection.IWEast) && c.IsEastEntry(w))
        {
            _activeCellEntry = IWDirection.IWEast;
            // Stored as "<cellKey> IWEast". ParseSpawn matches "East" as a substring, so this
            // format reads back as the same direction.
            vehicle.SpawnCell = cell + " " + IWDirection.IWEast.ToString();
        }
        else if(c.IsExit(IWDirection.IWWest) && c.IsWestEntry(w))
        {
            _activeCellEntry = IWDirection.IWWest;
            vehicle.SpawnCell = cell + " " + IWDirection.IWWest.ToString();
        }
        else if(c.IsExit(IWDirection.IWNorth) && c.IsNorthEntry(w))
        {
            _activeCellEntry = IWDirection.IWNorth;
            vehicle.SpawnCell = cell + " " + IWDirection.IWNorth.ToString();
        }
        else if(c.IsExit(IWDirection.IWSouth) && c.IsSouthEntry(w))
        {
            _activeCellEntry = IWDirection.IWSouth;
            vehicle.SpawnCell = cell + " " + IWDirection.IWSouth.ToString();
        }

        // The debug label shows the cell key, followed by the sublevel name when there is one.
        if(_iw.Cells[c.GetKey()].sublevel != null)
        {
            cell = cell + " - " + _iw.Cells[c.GetKey()].sublevel.Name;
        }
        // Recording the current map means a later reload or quit returns to this map.
        vehicle.WorldMap = _iw.MapName;

        GameMenuHelper.Instance.Debug.text = cell;

        // Runs only on the first cell change, and only if nothing has routed yet. It routes from
        // the first traffic entry on the active entry side to the single nearest IWDestination3
        // target. Light trucks are limited to centres that FilterLightCargoCenters accepts. When
        // the entry side is still default, no route is requested.
        if(_spawnNavigate)
        {
            _spawnNavigate = false;

            // spawn point nav
            if(!string.IsNullOrEmpty(vehicle.SpawnCell))
            {
                // Index 0 of the saved spawn string is the cell key. The direction used comes from
                // _activeCellEntry, not from the string.
                string[] arr = vehicle.SpawnCell.Split(' ');
                IWDirection dir = _activeCellEntry;
                if(_iw.Cells.ContainsKey(arr[0]))
                {
                    IWCell cc = _iw.Cells[arr[0]].cell;
                    if(cc != null && dir != default(IWDirection))
                    {
                        w = null;
                        if(dir == IWDirection.IWNorth)
                        {
                            w = cc.TrafficNorthEntries[0];
                        }
                        else if(dir == IWDirection.IWSouth)
                        {
                            w = cc.TrafficSouthEntries[0];
                        }
                        else if(dir == IWDirection.IWWest)
                        {
                            w = cc.TrafficWestEntries[0];
                        }
                        else if(dir == IWDirection.IWEast)
                        {
                            w = cc.TrafficEastEntries[0];
                        }

                        LightTruck lt = _vim as LightTruck;
                        IWManager.IWRouteData[] arrd = null;
                        if(lt != null)
                        {
                            arrd = _iw.FindDestinationRoute(cc, w, IWDestinationType.IWDestination3, 1, FilterLightCargoCenters);
                        }
                        else
                        {
                            arrd = _iw.FindDestinationRoute(cc, w, IWDestinationType.IWDestination3, 1);
                        }

                        if(arrd.Length > 0)
                        {
                            OnNavigateToPU(arrd[0]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the cells still ahead of the player. Example: a 5-cell path at pathidx 1 gives 5 - 1 -
    /// 1 = 3 cells, which the label shows as "18km".
    /// </summary>
    private void OnIWPathUpdated(object arg)
    {
        IWManager.IWRouteData rd = arg as IWManager.IWRouteData;
        if(rd != null)
        {
            SetTravelingDistance(rd.path.Count - rd.pathidx - 1);
        }
    }

    /// <summary>
    /// The argument is {IWDestination, IWRouteData, old path index, new path index}. When the
    /// destination is a cargo centre whose cell is the job's destination or delivery destination,
    /// parking there is enabled. For both cargo centres and fuel stations, the cell's arrows show
    /// the direction of entry, taken from the last step of the path.
    /// </summary>
    private void OnIWTargetReached(object arg)
    {
        object[] ret = arg as object[];
        IWDestination d = ret[0] as IWDestination;
        IWManager.IWRouteData rd = ret[1] as IWManager.IWRouteData;
        int oldpathidx = (int)ret[2];
        int newpathidx = (int)ret[3];

        // check cargo center
        IWCargoCenter cc = d.Asset as IWCargoCenter;
        if(cc)
        {
            IWCargoCell cl = cc.GetComponentInParent<IWCargoCell>();
            if(cl)
            {
                if(_job != null)
                {
                    if(cl.GetKey() == _job.Destination || cl.GetKey() == _job.DeliveryDestination)
                    {
                        if(!cc.IsParkingEnabled())
                        {
                            cc.EnableParking();
                        }
                    }
                }

                if(rd != null && rd.path.Count > 0)
                {
                    IWDirection entry = rd.path[rd.path.Count - 1].entry;
                    cl.ResetDirectionArrows();
                    cl.ShowCargoEntryDirection(entry);
                }
            }
        }
        else
        {
            // check if fuel station
            IWFuelStation fs = d.Asset as IWFuelStation;
            if(fs != null)
            {
                IWFuelStationCell fc = fs.GetComponentInParent<IWFuelStationCell>();
                if(fc)
                {
                    if(rd != null && rd.path.Count > 0)
                    {
                        IWDirection entry = rd.path[rd.path.Count - 1].entry;
                        fc.ResetDirectionArrows();
                        fc.ShowFuelEntryDirection(entry);
                    }
                }
            }
        }

        // The route is finished, so the distance label is hidden.
        _gmh.RouteDistance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same cargo-centre and fuel-station handling as OnIWTargetReached, fired when the route moves
    /// on to its next target. The distance label stays visible.
    /// </summary>
    private void OnIWNextTarget(object arg)
    {
        object[] ret = arg as object[];
        IWDestination d = ret[0] as IWDestination;
        IWManager.IWRouteData rd = ret[1] as IWManager.IWRouteData;

        // check cargo center
        IWCargoCenter cc = d.Asset as IWCargoCenter;
        if(cc)
        {
            IWCargoCell cl = cc.GetComponentInParent<IWCargoCell>();
            if(cl)
            {
                if(_job != null)
                {
                    if(cl.GetKey() == _job.Destination || cl.GetKey() == _job.DeliveryDestination)
                    {
                        if(!cc.IsParkingEnabled())
                        {
                            cc.EnableParking();
                        }
                    }
                }

                if(rd != null && rd.path.Count > 0)
                {
                    IWDirection entry = rd.path[rd.path.Count - 1].entry;
                    cl.ResetDirectionArrows();
                    cl.ShowCargoEntryDirection(entry);
                }
            }
        }
        else
        {
            // check if fuel station
            IWFuelStation fs = d.Asset as IWFuelStation;
            if(fs != null)
            {
                IWFuelStationCell fc = fs.GetComponentInParent<IWFuelStationCell>();
                if(fc)
                {
                    if(rd != null && rd.path.Count > 0)
                    {
                        IWDirection entry = rd.path[rd.path.Count - 1].entry;
                        fc.ResetDirectionArrows();
                        fc.ShowFuelEntryDirection(entry);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks the server for the jobs at this pickup. The pickup key is the cell key followed by the
    /// map name, so cells with the same key on different maps stay distinct. The centre and its
    /// cell ride along as context for OnJobList. No request is sent when no APIManager is found.
    /// </summary>
    public void OnCargoCenterLoaded(IWCargoCenter cc)
    {
        if(cc)
        {
            IWCargoCell cl = cc.GetComponentInParent<IWCargoCell>();
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("pu", cl.GetKey() + _iw.MapName);
            p.Add("id", _local.ActiveProfile.ID);
            p.Add("vehicleid", _local.VehicleID);
            if(Api)
            {
                Api.SendRequest("/jobs/", p, OnJobList, new object[] { cc, cl });
            }
        }
    }

    /// <summary>
    /// Builds a Job from each entry in the "jobs" list and sets its Pickup to this cell. The list
    /// is dropped if the centre was already initialized or is no longer active in the hierarchy.
    /// </summary>
    private void OnJobList(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            IWCargoCenter cc = (r.Context as object[])[0] as IWCargoCenter;
            IWCargoCell cl = (r.Context as object[])[1] as IWCargoCell;
            if(cc != null && !cc.Initialized && r.Dict.Contains("jobs"))
            {
                IList jobs = r.Dict["jobs"] as IList;
                List<Job> l = new List<Job>();
                foreach(IList jd in jobs)
                {
                    Job j = new Job(jd);
                    j.Pickup = cl.GetKey();
                    l.Add(j);
                }
                if(cc.gameObject.activeInHierarchy)
                {
                    // True when this centre is the current job's active target. For an
                    // international job that is the delivery destination while Progress is 0 and
                    // the pickup otherwise. For a domestic job it is the destination.
                    bool lqJob = false;
                    if(_job != null)
                    {
                        if(_job.International)
                        {
                            if(_job.Progress == 0)
                            {
                                lqJob = _job.DeliveryDestination == cl.GetKey();
                            }
                            else
                            {
                                lqJob = _job.Pickup == cl.GetKey();
                            }
                        }
                        else
                        {
                            lqJob = _job.Destination == cl.GetKey();
                        }
                    }
                    cc.InitJobs(l, lqJob);
                }
            }
        }
        else
        {
            HandleResponseError(r);
        }
    }

    protected void PrepareGameplay()
    {
        _spawnPoint = GetSpawnPoint(LocalTestVehicle);
    }

    protected override float GetLowQualityCameraFarClip()
    {
        return 125f;
    }

    /// <summary>
    /// Besides the base low-quality handling, lowers asset quality and, when a TrafficSystem
    /// exists, suspends and clears it and unloads the traffic scene.
    /// </summary>
    public override void OnAutoLowQuality()
    {
        base.OnAutoLowQuality();

        _iw.AssetQuality = 1;

        // suspend traffic
        TrafficSystem ts = TrafficSystem.Instance();
        if(ts)
        {
            ts.Suspend();
            ts.Clear();
            if(!string.IsNullOrEmpty(TrafficLevel))
            {
                SceneManager.UnloadSceneAsync(TrafficLevel);
            }
        }
    }

    /// <summary>
    /// Takes a delta, not a total. Callers holding a server total pass total minus current funds.
    /// Example: server 1500 and local 1200 gives change 300, so funds become 1500.
    /// </summary>
    public void UpdateFunds(int change)
    {
        _local.Funds += change;
        _gmh.Funds.text = _local.Funds.ToString();
        TweenScale ts = _gmh.Funds.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();
    }

    /// <summary>
    /// Runs once, after the first fade-in. It initializes the active PlayerInput and registers the
    /// HUD buttons with UIHelper.
    /// </summary>
    private void OnInitialFadeIn()
    {
        if (_local.IsAds())
        {
            _local.Ads.ShowBanner(true);
        }

        PlayerInput[(int)_local.InputMode].Initialize();

        UIHelper.Instance.Add(_gmh.ExitButton);
        UIHelper.Instance.Add(_gmh.QuitYes);
        UIHelper.Instance.Add(_gmh.QuitNo);
        UIHelper.Instance.Add(_gmh.AdjustSeatBtn);
        UIHelper.Instance.Add(_gmh.DriverCamera);
        UIHelper.Instance.Add(_gmh.Trailer);
        UIHelper.Instance.Add(_gmh.FuelBtn);
        UIHelper.Instance.Add(_gmh.TollBtn);
        UIHelper.Instance.Add(_gmh.GPS);
        UIHelper.Instance.Add(_gmh.CruiseControl);
        UIHelper.Instance.Add(_gmh.HelpButton);
        UIHelper.Instance.Add(_gmh.Wipers);
        UIHelper.Instance.Add(_gmh.Headlights);
        UIHelper.Instance.Add(_gmh.HeadlightBeam);
        UIHelper.Instance.Add(_gmh.DitchCargo);
        UIHelper.Instance.Add(_gmh.HandBrake);
        UIHelper.Instance.Add(_gmh.OperateAxle); 
    }


    public void OnExitButton()
    {
        ShowQuitConfirm();
    }

	/// <summary>
	/// Opens the quit dialog and freezes game time and audio. OnQuit_No, OnQuit_Yes and
	/// OnAdjustSeat each set timeScale back to 1. The ditch-cargo button appears only while a job
	/// and cargo are both present.
	/// </summary>
	protected void ShowQuitConfirm()
	{
		_gmh.QuitConfirm.SetActive(true);
        _gmh.DitchCargo.gameObject.SetActive(_job != null && _vim.Cargo != null);
		Time.timeScale = 0f;
		AudioListener.pause = true;
	}

	/// <summary>
	/// Records rounded play time, distance and fuel in Stats. It restores timeScale and audio
	/// before starting the fade-out, and StartLevelLoad then saves the game and leaves the scene.
	/// </summary>
	public void OnQuit_Yes()
    {
        if (_local.IsAds())
        {
            _local.Ads.ShowBanner(false);
        }

        Stats.PlayTime = Mathf.RoundToInt(Time.time - _gameStartTime);
        if (_vim != null)
        {
            Stats.Distance += _vim.TravelDistance;
            Stats.Fuel += _vim.GetFuelConsumed();
        }

        _local.LoadAdOnLevelLoad = true;
        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1f;
        AudioListener.pause = false;
        OverlayManager.Instance.DoFadeOut(StartLevelLoad);

    }

    public void OnQuit_No()
    {
        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1f;
        AudioListener.pause = false;
    }


    /// <summary>
    /// Saves the current camera and fuel level into GameData, then quits the application after an
    /// overlay cycle.
    /// </summary>
    public void OnQuitApp()
    {
        if (_local.IsAds())
        {
            _local.Ads.ShowBanner(false);
        }
        _gmh.QuitConfirm.SetActive(false);
        if (_vim != null)
        {
            _local.DriveCam = _vim.ActiveCamera;
            VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
            vp.Fuel = _vim.GetFuelLevel();
        }

        _local.Save(GameData);

        OverlayManager.Instance.DoCycle(delegate
        {
            Application.Quit();
        });
    }

    /// <summary>
    /// A downward ray of 20 units with layer mask 4096 looks for the cell under the vehicle. When
    /// it hits, the world origin is re-centred on that cell before the state is serialized. A saved
    /// SpawnCell that names another cell is replaced with the bare key, so no entry direction is
    /// stored. When it misses, an empty state is saved.
    /// </summary>
    void StartLevelLoad()
    {
        if (_vim != null)
        {
            VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);

            RaycastHit hit;
            if (Physics.Raycast(_vim.transform.position, Vector3.down, out hit, 20f, 4096))
            {
                IWCell cell = hit.collider.GetComponentInParent<IWCell>();
                UpdateWorldOrigin(cell);
                vp.State = _vim.SerializeState();
                if (cell != null && !string.IsNullOrEmpty(vp.SpawnCell) && !vp.SpawnCell.StartsWith(cell.GetKey()))
                {
                    vp.SpawnCell = cell.GetKey();
                }
            }
            else
            {
                vp.State = new Dictionary<string, object>();
            }
            _local.DriveCam = _vim.ActiveCamera;
            vp.SetClimate(IWClimate.Instance.Snow, IWClimate.Instance.Outside);
            vp.WorldMap = _iw.MapName;
            vp.Fuel = _vim.GetFuelLevel();
            vp.Mileage += Stats.Distance;

            // Marks the local save as not yet synced with the server. StartLevelLoad,
            // OnApplicationPause, ActivateFerry and OnChangeMap all set it.
            _local.ServerSaved = false;
        }

        _local.Save(GameData);

        // The scene goes through LevelLoader, with "menu" as the next level.
        Globals.NextLevelName = "menu";
        SceneManager.LoadScene("LevelLoader");
    }

    #region LOCAL_VEHICLE

    /// <summary>
    /// Uses the vehicle's saved SpawnCell, falling back to the profile default _local.Spawn, which
    /// is also written back to the vehicle. A spawn string that parses sets _activeCellEntry and
    /// starts the spawn there. Otherwise the spawn starts at cell "0_0" with the default direction.
    /// </summary>
    protected override Transform GetSpawnPoint(int vehicleid)
    {
        string spawn = null;
        VehicleProperties p = GameData.GetVehicle(vehicleid);
        if (p != null)
        {
            spawn = p.SpawnCell;
        }

        if (string.IsNullOrEmpty(spawn))
        {
            p.SpawnCell = _local.Spawn;
            spawn = p.SpawnCell;
        }

        string cell;
        IWDirection entry;
        if(ParseSpawn(spawn, out cell, out entry))
        {
            _activeCellEntry = entry;
            IWManager.Instance.InitializeSpawn(cell, entry);
        }
        else
        {
            IWManager.Instance.InitializeSpawn("0_0", default(IWDirection));
        }

        return IWManager.Instance.SpawnPoint;
    }

    /// <summary>
    /// Splits on spaces. The first token is the cell key, and the second is matched by substring in
    /// the order East, West, North, South. Any non-empty string returns true, even without a
    /// direction. Example: "5_-2 IWNorth" gives cell "5_-2" and IWNorth, while "5_-2" alone gives
    /// the default direction.
    /// </summary>
    protected bool ParseSpawn(string spawn, out string cell, out IWDirection entry)
    {
        cell = null;
        entry = default(IWDirection);

        if (!string.IsNullOrEmpty(spawn))
        {
            string[] arr = spawn.Split(' ');
            cell = arr[0];
            if (arr.Length > 1)
            {
                if (arr[1].IndexOf("East") >= 0)
                {
                    entry = IWDirection.IWEast;
                }
                else if (arr[1].IndexOf("West") >= 0)
                {
                    entry = IWDirection.IWWest;
                }
                else if (arr[1].IndexOf("North") >= 0)
                {
                    entry = IWDirection.IWNorth;
                }
                else if (arr[1].IndexOf("South") >= 0)
                {
                    entry = IWDirection.IWSouth;
                }
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds an IWPlayer to the spawned vehicle and shows the camera index as 1-based. The saved
    /// state is deserialized before Initialize.
    /// </summary>
    protected override void SpawnLocalVehicle(int vehicleID)
    {
        base.SpawnLocalVehicle(vehicleID);

        IWPlayer player = NGUITools.AddMissingComponent<IWPlayer>(_localVehicle);
        _vim = _localVehicle.GetComponent<VehicleInputManager>();
        GameMenuHelper.Instance.CameraName.text = string.Format("{0}", _local.DriveCam + 1);

        PlayerInput pi = PlayerInput[(int)_local.InputMode];
        GearboxType gb = _local.Gearbox;

        // Test sessions drive with the inspector's TestGearbox instead of the profile setting.
        if(!_local.RealGameplay)
        {
            gb = TestGearbox;
        }
        _vim.DeserializeState(GameData.GetVehicle(vehicleID).State);
        _vim.Initialize(GameData.GetVehicle(vehicleID), pi, _local.DriveCam, (int)gb, true);

        // Trailer & job setup
        CargoBase cargo = _vim.Cargo;
        // Cargo restored with the saved state brings its Job back. Automatic pickup routing is
        // turned off, and navigation resumes toward the job's next leg. IWManager.InitializePlayer
        // runs first in both branches, because navigation reads IWPlayer.Instance.Cell.
        if(cargo != null)
        {
            _spawnNavigate = false;

            _iw.InitializePlayer(player);

            _job = cargo.Job;
            _job.DestinationCompanyIcon = _gmh.JobDest.FindSpriteName(_job.DestinationCompany);

            // For international jobs, Progress 0 means heading to the delivery destination, and
            // any other value means heading to the pickup port. ActivateFerry sets 1, OnTakeJob
            // sets 2, and OnChangeMap moves between them.
            if(_job.International)
            {
                if(_job.Progress == 0)
                {
                    NavigateToJobDestination(_job.DeliveryDestination);
                }
                else
                {
                    NavigateToJobDestination(_job.PickupPort);
                }
            }
            else if(!string.IsNullOrEmpty(_job.Destination))
            {
                NavigateToJobDestination(_job.Destination);
            }

            // deliver active cargo
            IWCargoCell cl = IWPlayer.Instance.Cell as IWCargoCell;
            if (cl && _job != null)
            {
                if (cl.GetKey() == _job.Destination || cl.GetKey() == _job.DeliveryDestination)
                {
                    foreach (IWAsset asset in cl.Assets)
                    {
                        IWCargoCenter cc = asset as IWCargoCenter;
                        if (cc != null)
                        {
                            if (!cc.IsParkingEnabled())
                            {
                                cc.EnableParking();
                            }
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            _iw.InitializePlayer(player);
        }

        // At night ChangeHeadlights is called once, which toggles the headlights and updates the
        // HUD to match.
        if(IWClimate.Instance.Night)
        {
            ChangeHeadlights();
        }
    }

    /// <summary>
    /// Accepts an asset only when its custom data has a "CargoCenter" list of more than 3 entries
    /// whose third entry converts to 1. Everything else, including assets without custom data, is
    /// rejected. Example: ["A", "Name", 1, 0] passes, and ["A", "Name", 0, 0] does not.
    /// </summary>
    private bool FilterLightCargoCenters(object arg)
    {
        IWAssetData d = arg as IWAssetData;
        if(d != null)
        {
            IDictionary c = d.custom as IDictionary;
            if(c != null && c.Contains("CargoCenter"))
            {
                IList l = c["CargoCenter"] as IList;
                if(l.Count > 3)
                {
                    return Convert.ToInt32(l[2]) == 1;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// The vehicle reports a 0-based camera index, and the label shows it 1-based.
    /// </summary>
    public void ChangeCamera()
    {
        if(_vim)
        {
            int cam = _vim.ChangeCamera();
            GameMenuHelper.Instance.CameraName.text = string.Format("{0}", cam + 1);
        }
    }

    /// <summary>
    /// The button turns green and the beam button appears only while the vehicle reports its
    /// headlights on.
    /// </summary>
    public void ChangeHeadlights()
    {
        if (_localVehicle)
        {
            bool hl = _vim.ChangeHeadlights();
            if(hl)
            {
                GameMenuHelper.Instance.Headlights.defaultColor = Color.green;
                _gmh.HeadlightBeam.gameObject.SetActive(true);
            }
            else
            {
                GameMenuHelper.Instance.Headlights.defaultColor = Color.white;
                _gmh.HeadlightBeam.gameObject.SetActive(false);
            }
        }
    }

    public void ChangeBeam()
    {
        if(!_vim)
        {
            return;
        }

        // A beam value of 0 shows "LOW"; any other value shows "HIGH".
        int beam = _vim.ChangeBeam();
        WidgetHelper wh = _gmh.HeadlightBeam.GetComponent<WidgetHelper>();
        (wh.Widgets[0] as UILabel).text = beam == 0 ? "LOW" : "HIGH";
    }

    public void ShowDriverCamera(bool show)
    {
        // Toggles the camera label's grandparent, so the whole camera widget group is shown or
        // hidden.
        GameMenuHelper.Instance.CameraName.cachedTransform.parent.parent.gameObject.SetActive(show);
    }

    public override TrafficWaypoint GetPlayerVehicleWaypoint()
    {
        if(_vim)
        {
            return _vim.Waypoint;
        }

        return null;
    }

    #endregion


    #region TRAILERCOUPLING

    /// <summary>
    /// Shown while a cargo trigger is entered. UpdateTrailerUI shows Objects[0] when no job is
    /// active and Objects[1] when one is.
    /// </summary>
    public void OnCargoTriggered(bool triggered)
    {
        _gmh.Trailer.gameObject.SetActive(triggered);
        if(triggered)
        {
            UpdateTrailerUI();
        }
    }

    private void UpdateTrailerUI()
    {
        WidgetHelper wh = _gmh.Trailer.GetComponent<WidgetHelper>();
        if(_job == null)
        {
            wh.Objects[0].SetActive(true);
            wh.Objects[1].SetActive(false);
        }
        else
        {
            wh.Objects[0].SetActive(false);
            wh.Objects[1].SetActive(true);
        }
    }

    /// <summary>
    /// With cargo attached, it delivers only when the cargo's centre cell is the job destination,
    /// or the delivery destination for an international job. In any other cell nothing happens.
    /// Without cargo, it requests destinations for CargoBase.current, the cargo in reach, and a
    /// light truck is refused a Trailer.
    /// </summary>
    protected void OnTrailerBtn()
    {
        IWPlayer player = IWPlayer.Instance;
        if (player == null)
        {
            return;
        }

        if (_vim.Cargo)
        {
            IWCargoCenter cc = _vim.Cargo.CargoCenter;
            if (cc)
            {
                IWCargoCell cl = cc.GetComponentInParent<IWCargoCell>();
                _iw.HideDirectionArrows();
                cl.ResetDirectionArrows();
                if (cl.GetKey() == _job.Destination || (_job.International && cl.GetKey() == _job.DeliveryDestination))
                {
                    Dictionary<string, object> p = new Dictionary<string, object>();
                    p.Add("id", _local.ActiveProfile.ID);
                    p.Add("jobid", _job.ID);
                    // The finish request is sent, and the local state is cleared right away
                    // without waiting for the reply. OnFinishJob then shows the reward.
                    Api.SendRequest("/finishjob/", p, OnFinishJob);

                    // update game state
                    CargoBase cb = _vim.DetachCargo();
                    cb.CargoCenter = null;
                    cb.Job = null;
                    // Visible cargo goes back into the centre. Any other cargo returns to the
                    // object pool under its own cache key.
                    if(cb.IsVisibleCargo())
                    {
                        cc.Add(cb);
                    }
                    else
                    {
                        ReleaseCacheObject(cb.GetCacheKey(), cb.gameObject);
                    }
                    cc.RemoveParking();
                    LightTruck lt = _vim as LightTruck;
                    if(lt != null)
                    {
                        cc.ActivatePickup(true);
                    }
                    _job = null;
                    _gmh.RouteDistance.gameObject.SetActive(false);
                    _gmh.Trailer.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // attach trailer
            CargoBase cb = CargoBase.current;
            if (cb == null)
            {
                return;
            }

            LightTruck lt = _vim as LightTruck;
            Trailer tr = cb as Trailer;

            if (lt != null && tr != null)
            {
                Notification.Add("You need heavy truck to attach trailers!", true);
                return;
            }

            Job j = cb.Job;
            IWCargoCenter cc = cb.CargoCenter;
            if (cc == null)
            {
                return;
            }

            // The reply goes to OnJobDest, with the job, centre and cargo passed as context.
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("jobid", j.ID);
            p.Add("cckey", j.Pickup + _iw.MapName);
            p.Add("id", _local.ActiveProfile.ID);
            Api.SendRequest("/jobdest/", p, OnJobDest, new object[] { j, cc, cb });

            _gmh.Trailer.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Reads the reward, the bonus and an optional challenge block. The fade cycle re-centres the
    /// world first, then saves the state, counts the job, moves travelled distance and fuel into
    /// Stats, and freezes driving. It also sets first gear and opens the reward screen.
    /// </summary>
    private void OnFinishJob(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            int reward = SSTools.GetDictInt("reward", r.Dict);
            int bonus = SSTools.GetDictInt("bonus", r.Dict);
            string cobj = string.Empty;
            int ctotal = 0;
            int cchange = 0;
            if (r.Dict.Contains("challenge"))
            {
                IDictionary obj = r.Dict["challenge"] as IDictionary;
                cobj = SSTools.GetDictString("objective", obj);
                ctotal = SSTools.GetDictInt("total", obj);
                cchange = SSTools.GetDictInt("change", obj);
            }

            OverlayManager.Instance.DoCycle(delegate
            {
                UpdateWorldOrigin();
            },
            delegate
            {
                VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
                vp.State = _vim.SerializeState();
                vp.Jobs += 1;
                _local.Jobs += 1;
                _local.Save(GameData);
            
                // stats
                Stats.Jobs += 1;
                int d = _vim.TravelDistance;
                _vim.TravelDistance = 0;
                Stats.Distance += d;
                Stats.Fuel += _vim.GetFuelConsumed();
            
                _vim.CameraScript.enabled = false;
                _vim.enabled = false;
                Drivetrain dt = _vim.GetComponent<Drivetrain>();
                dt.gear = dt.first;
                // Distance is passed in whole kilometres by integer division (5400 gives 5).
                // Challenge progress before this job is total minus change. Fuel consumed is read
                // before ResetFuelConsumed clears it.
                _gmh.Reward.Show(_local.AdValue, _local.Ads.IsRewardedVideoReady(), reward, d / 1000, Mathf.RoundToInt(_vim.GetFuelConsumed()), bonus, cobj, ctotal - cchange, cchange, OnRewardOk, OnRewardBonus);
                _vim.ResetFuelConsumed();
            });
        }
        else
        {
            HandleResponseError(r);
        }
    }

    /// <summary>
    /// Replaces the job's destinations with the server list and opens the destination picker.
    /// OnTakeJobDestination takes a chosen JobDestination with the same job, centre and cargo.
    /// </summary>
    private void OnJobDest(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            Job j = (r.Context as object[])[0] as Job;
            IWCargoCenter cc = (r.Context as object[])[1] as IWCargoCenter;
            CargoBase cb = (r.Context as object[])[2] as CargoBase;
            IList l = r.Dict["destinations"] as IList;
            j.ClearDestinations();
            foreach(IList item in l)
            {
                j.AddDestination(new JobDestination(item));
            }
            _gmh.JobDest.Initialize(j, cc, cb);
        }
        else
        {
            HandleResponseError(r);
        }
    }

    /// <summary>
    /// Sends the chosen destination index. The pickup key is built the same way as in
    /// OnCargoCenterLoaded and the /jobdest/ request.
    /// </summary>
    public void OnTakeJobDestination(Job j, JobDestination jd, IWCargoCenter cc, CargoBase cb)
    {
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("jobid", j.ID);
        p.Add("destid", jd.Idx);
        p.Add("cckey", j.Pickup + _iw.MapName);
        p.Add("id", _local.ActiveProfile.ID);
        Api.SendRequest("/takejob/", p, OnTakeJob, new object[] { j, cc, cb });
    }

    /// <summary>
    /// "destination" is either a list of keys, which also sets Progress to 2, or a single string.
    /// Cargo is attached only if the server's jobid matches the job and the job has a Destination.
    /// </summary>
    private void OnTakeJob(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            Job j = (r.Context as object[])[0] as Job;
            IWCargoCenter cc = (r.Context as object[])[1] as IWCargoCenter;
            CargoBase cb = (r.Context as object[])[2] as CargoBase;
            int jobid = SSTools.GetDictInt("jobid", r.Dict);
            IList l = r.Dict["destination"] as IList;
            List<string> ll = new List<string>(4);
            if(l != null)
            {
                j.Progress = 2;
                foreach(string s in l)
                {
                    ll.Add(s);
                }
            }
            else
            {
                ll.Add(SSTools.GetDictString("destination", r.Dict));
            }
            j.TargetDestination = ll;
            if(j.ID == jobid && ll.Count > 0 && !string.IsNullOrEmpty(j.Destination))
            {
                // Inside the fade, the cargo moves from the centre to the truck, the gear goes to
                // first, pickup is turned off, stats are flushed, state is saved and navigation
                // starts. _job is assigned right after this cycle is scheduled.
                OverlayManager.Instance.DoCycle(delegate
                {
                    UpdateWorldOrigin();
                    cc.Remove(cb);
                    cb.CargoCenter = null;
                    _vim.AttachCargo(cb);
                    Drivetrain dt = _vim.GetComponent<Drivetrain>();
                    dt.gear = dt.first;
                    cc.ActivatePickup(false);

                    // stats
                    Stats.Distance += _vim.TravelDistance;
                    Stats.Fuel += _vim.GetFuelConsumed();
                    _vim.ResetFuelConsumed();
                    _vim.TravelDistance = 0;

                    VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
                    vp.State = _vim.SerializeState();

                    NavigateToJobDestination(j.Destination);
                    Notification.Add("Job received!\n'" + _job.Name + "'", true);
                }, null);
                _job = j;
            }
        }
        else
        {
            HandleResponseError(r);
        }
    }

    #endregion

    #region GPS

    /// <summary>
    /// Defaults to the player's cell and does nothing without one. A non-zero shift from
    /// SetWorldOrigin clears traffic. It also moves the camera when it is not parented, and passes
    /// the offset to the vehicle with OnMapShift before resetting its distance position.
    /// </summary>
    void UpdateWorldOrigin(IWCell c = null)
    {
        if(c == null)
        {
            c = IWPlayer.Instance.Cell;
        }
        if (c == null)
        {
            return;
        }

        Vector3 v = _iw.SetWorldOrigin(c.X, c.Y);
        if (v != Vector3.zero)
        {
            TrafficSystem ts = TrafficSystem.Instance();
            if (ts != null)
            {
                ts.Clear();
            }
            if (MainCamera.transform.parent == null)
            {
                Vector3 p = MainCamera.transform.position;
                MainCamera.transform.position = p + v;
            }
            _vim.OnMapShift(v);
            _vim.ResetDistancePosition();
        }
    }

    /// <summary>
    /// Parses a "x_y" key. Example: "12_-3" gives x 12 and y -3. It then routes from the player's
    /// cell to an IWDestination3 target that may be entered from any side. If no path is found, the
    /// arrows, label and _spawnNavigate stay unchanged.
    /// </summary>
    void NavigateToJobDestination(string destination)
    {
        int sep = destination.IndexOf("_");
        // find route to cargo center
        int x = Convert.ToInt32(destination.Substring(0, sep));
        int y = Convert.ToInt32(destination.Substring(sep + 1));

        IWManager.IWRouteData rd = _iw.FindRouteToTarget(x, y, IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWWest | IWDirection.IWEast, IWDestinationType.IWDestination3, IWPlayer.Instance.Cell);
        if (rd != null && rd.path.Count > 0)
        {
            _iw.HideDirectionArrows();
            ShowStartDirectionArrows(rd);
            SetTravelingDistance(rd.path.Count - 1);
            _spawnNavigate = false;
        }
    }

    /// <summary>
    /// Each cell counts as 6 km. Example: 4 cells shows "24km". A negative count hides the label.
    /// </summary>
    void SetTravelingDistance(int cells)
    {
        if(cells >= 0)
        {
            _gmh.RouteDistance.text = (cells * 6).ToString() + "km";
            TweenScale ts = _gmh.RouteDistance.GetComponent<TweenScale>();
            if(ts != null)
            {
                ts.ResetToBeginning();
                ts.PlayForward();
            }
        }

        _gmh.RouteDistance.gameObject.SetActive(cells >= 0);
    }

    #endregion


    #region FUEL

    /// <summary>
    /// funds true pays with money. false is sent after a rewarded video in OnAdsFuelCallback.
    /// </summary>
    public void BuyFuel(bool funds, int amount)
    {
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("id", _local.ActiveProfile.ID);
        p.Add("vehicleid", _local.VehicleID);
        p.Add("funds", funds);
        p.Add("amount", amount);
        Api.SendRequest("/buyfuel/", p, OnBuyFuelComplete);
    }

    /// <summary>
    /// The server returns new total funds and an amount divided by 1000 before it reaches the tank.
    /// Example: 45000 adds 45. "errNoFunds" shows a notice, and any other error goes to
    /// HandleResponseError.
    /// </summary>
    private void OnBuyFuelComplete(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            int funds = SSTools.GetDictInt("funds", r.Dict);
            int amount = SSTools.GetDictInt("amount", r.Dict);
            UpdateFunds(funds - _local.Funds);
            _vim.AddFuel(amount / 1000f);
            Notification.Add("Fuel added!", true);
        }
        else if (r.Error == "errNoFunds")
        {
            Notification.Add("Not enough money!", true);
        }
        else
        {
            HandleResponseError(r);
        }
    }

    #endregion

    #region ERROR_HANDLING

    /// <summary>
    /// Session errors restart through RestartGameCallback. "HTTP Error" offers a Retry that resends
    /// the same URL, data, callback and context. Any other error text is shown as a notification.
    /// </summary>
    private void HandleResponseError(APIResponse r)
    {
        if(r.Error == "errNoProfile" ||
            r.Error == "errNoProfileLoaded" ||
            r.Error == "errToken")
        {
            MessageManager.Instance.AddMessage("Your session has expired!\nLet's restart the game.", "Error", RestartGameCallback);
        }
        else if (r.Error == "HTTP Error")
        {
            APIRequest req = r.Request;
            MessageManager.Instance.AddMessage("Please check your Internet connection!", "Error", delegate
            {
                _api.SendRequest(req.Url, req.Data, r.Callback, r.Context);
            },
            "Retry");
        }
        else
        {
            Notification.Add(r.Error, true);
        }
    }

    /// <summary>
    /// Clears the token, then leaves through the normal quit path so stats and vehicle state are
    /// still saved.
    /// </summary>
    private void RestartGameCallback()
    {
        _local.Token = string.Empty;
        OnQuit_Yes();
    }

    #endregion


    /// <summary>
    /// Without a job, finds up to 2 cargo-centre routes from the player's waypoint, or from the
    /// cell's first traffic entry when there is none. Light trucks use the filter. With a job, no
    /// routes are searched and only the job is shown.
    /// </summary>
    private void OnOpenGPSBtn()
    {
        IWPlayer player = IWPlayer.Instance;

        // create list of cargo centers this cell to possible destinations
        LightTruck lt = _vim as LightTruck;
        IWManager.IWRouteData[] arrd = null;
        if (_job == null)
        {
            if (lt != null)
            {
                if(player.Waypoint)
                {
                    arrd = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination3, 2, FilterLightCargoCenters);
                }
                else
                {
                    BetterList<IWRoadData> bl = player.Cell.GetAllTrafficEntries(new BetterList<IWRoadData>(), new BetterList<IWRoadData>());
                    arrd = _iw.FindDestinationRoute(player.Cell, bl[0].waypoint, IWDestinationType.IWDestination3, 2, FilterLightCargoCenters);
                }
            }
            else
            {
                if (player.Waypoint)
                {
                    arrd = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination3, 2);
                }
                else
                {
                    BetterList<IWRoadData> bl = player.Cell.GetAllTrafficEntries(new BetterList<IWRoadData>(), new BetterList<IWRoadData>());
                    arrd = _iw.FindDestinationRoute(player.Cell, bl[0].waypoint, IWDestinationType.IWDestination3, 2);
                }
            }
        }

        string[] arr = null;
        string[] sarr = null;

        if (arrd != null && arrd.Length > 0)
        {
            arr = new string[arrd.Length];
            sarr = new string[arrd.Length];
            for (int i = 0; i < arrd.Length; ++i)
            {
                IWCellData cell = _iw.Cells[arrd[i].key];
                // The GPS label and sprite come from entry 1 of a CargoCenter asset's list. If a
                // cell has several such assets, the last one wins.
                foreach(IWAssetData ad in cell.assets)
                {
                    IDictionary c = ad.custom as IDictionary;
                    if (c != null && c.Contains("CargoCenter"))
                    {
                        IList l = (c["CargoCenter"] as IList);
                        if (l.Count > 1)
                        {
                            arr[i] = l[1] as string;
                            sarr[i] = _gmh.JobDest.FindSpriteName(l[1] as string);
                        }
                    }
                }
            }
        }

        _gmh.SimpleGPS.Show(_job, arrd, arr, sarr);
    }

    /// <summary>
    /// Routes to the single nearest IWDestination4 target. A missing path only shows a notice.
    /// </summary>
    public void OnNavigateToFuel()
    {
        IWPlayer player = IWPlayer.Instance;

        _iw.HideDirectionArrows();

        IWManager.IWRouteData[] arrd = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination4, 1);
        if (arrd != null && arrd.Length > 0 && arrd[0].path != null)
        {
            _spawnNavigate = false;
            _iw.SetRoute(arrd[0]);
            ShowStartDirectionArrows(arrd[0]);
            SetTravelingDistance(arrd[0].path.Count - 1);
        }
        else
        {
            Notification.Add("Unable to find path to fuel station!", true);
        }
    }

    /// <summary>
    /// Uses the same leg rules as SpawnLocalVehicle. International jobs go to the delivery
    /// destination at Progress 0 and to the pickup port otherwise.
    /// </summary>
    public void OnNavigateToJob()
    {
        _iw.HideDirectionArrows();

        // find the route to next destination
        if (_job != null)
        {
            if(_job.International)
            {
                if(_job.Progress == 0)
                {
                    NavigateToJobDestination(_job.DeliveryDestination);
                }
                else
                {
                    NavigateToJobDestination(_job.PickupPort);
                }
            }
            else
            {
                NavigateToJobDestination(_job.Destination);
            }
        }
    }

    public void OnNavigateToPU(IWManager.IWRouteData rd)
    {
        _iw.SetRoute(rd);
        ShowStartDirectionArrows(rd);
        SetTravelingDistance(rd.path.Count - 1);

        _spawnNavigate = false;
    }

    /// <summary>
    /// A route longer than one cell points out of the current cell through the first step's exit. A
    /// one-cell route ends in this cell, so fuel and cargo cells show the entry side from
    /// _activeCellEntry instead. Plain cells show an arrow from the entry side to the exit.
    /// </summary>
    private void ShowStartDirectionArrows(IWManager.IWRouteData rd)
    {
        if (rd.path.Count == 0)
        {
            return;
        }

        IWCell cell = IWPlayer.Instance.Cell;
        IWFuelStationCell fc = cell as IWFuelStationCell;
        IWCargoCell cc = cell as IWCargoCell;
        IWDirection exit = rd.path[0].exit;
        if (fc)
        {
            fc.ResetDirectionArrows();
            if (rd.path.Count > 1)
            {
                fc.ShowFuelExitDirection(exit);
            }
            else
            {
                fc.ShowFuelEntryDirection(_activeCellEntry);
            }
        }
        else if (cc)
        {
            cc.ResetDirectionArrows();
            if (rd.path.Count > 1)
            {
                cc.ShowCargoExitDirection(exit);
            }
            else
            {
                cc.ShowCargoEntryDirection(_activeCellEntry);
            }
        }
        else if (cell && rd.path.Count > 0)
        {
            cell.HideDirectionArrow();
            cell.ShowDirectionArrow(_activeCellEntry, exit);
        }
    }

    /// <summary>
    /// Needs a ticket, which ActivateFerry grants and this method consumes. When an international
    /// job has paid for its ferry (Progress 1), the job's delivery map and port replace the
    /// portal's map and spawn. If the spawn does not parse, the new world loads but the vehicle is
    /// not moved.
    /// </summary>
    public void OnChangeMap(IWChangeMap a)
    {
        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        if(!vehicle.Ticket)
        {
            return;
        }
        vehicle.Ticket = false;

        string map = a.MapName;
        string spawn = a.Spawn;
        if(_job != null && _job.International && _job.Progress == 1)
        {
            map = _job.DeliveryMap;
            spawn = _job.DeliveryPort;
        }

        OverlayManager.Instance.DoCycle(delegate
            {
                TrafficSystem ts = TrafficSystem.Instance();
                if(ts)
                {
                    ts.Clear();
                }
                _iw.ClearWorld();
                _iw.SpawnCell = null;
                _iw.LoadWorld("Assets/Maps/" + map);

                IWDirection entry;
                string spawncell;
                if(ParseSpawn(spawn, out spawncell, out entry))
                {
                    _iw.InitializeSpawn(spawncell, entry);
                    _spawnPoint = _iw.SpawnPoint;
                    ResetVehiclePosition(_spawnPoint);
                    _iw.ClearRoute();
                    IWPlayer.Instance.Reset();
                    _iw.InitializePlayer(IWPlayer.Instance);
                    _vim.Waypoint = IWPlayer.Instance.Waypoint;
                    // Arriving on the delivery map with Progress above 0 resets it to 0 and routes
                    // to the delivery destination. On any other map the route goes to the pickup
                    // port, and Progress 0 becomes 2.
                    if (_job != null && _job.International)
                    {
                        if (_iw.MapName == _job.DeliveryMap)
                        {
                            if (_job.Progress > 0)
                            {
                                _job.Progress = 0;
                                NavigateToJobDestination(_job.DeliveryDestination);
                            }
                        }
                        else
                        {
                            if (_job.Progress > 0)
                            {
                                NavigateToJobDestination(_job.PickupPort);
                            }
                            else
                            {
                                _job.Progress = 2;
                                NavigateToJobDestination(_job.PickupPort);
                            }
                        }
                    }
                    _local.ServerSaved = false;
                    IWClimate.Instance.SetTime(0.5f);
                    Resources.UnloadUnusedAssets();
                }
            });
    }

    /// <summary>
    /// A portal loaded while a ticket is held is activated immediately.
    /// </summary>
    public void OnChangeMapLoaded(IWChangeMap m)
    {
        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        if(vehicle != null && vehicle.Ticket)
        {
            m.Activate();
        }
    }

    private void OnMinimap()
    {
        if(!_managerready)
        {
            return;
        }
        IWMinimap m = IWMinimap.Instance;
        m.Show(!m.IsVisible());
    }

    public void SuspendNPCs()
    {
        if(IWPlayer.Instance)
        {
            IWPlayer p = IWPlayer.Instance;
            if(p.Cell != null)
            {
                p.Cell.SuspendNPCs();
            }
        }
    }

    public void ResumeNPCs()
    {
        if (IWPlayer.Instance)
        {
            IWPlayer p = IWPlayer.Instance;
            if (p.Cell != null)
            {
                p.Cell.ResumeNPCs();
            }
        }
    }

    /// <summary>
    /// The fuel button only appears for vehicles that have at least one fuel tank.
    /// </summary>
    public void OnFuelStation(bool entered)
    {
        Drivetrain d = _localVehicle.GetComponent<Drivetrain>();
        if (d.fuelTanks.Length > 0)
        {
            _gmh.FuelBtn.gameObject.SetActive(entered);
        }
    }

    public void OnTollGate(bool entered, IWTollGate tg)
    {
        _gmh.TollBtn.gameObject.SetActive(entered);
        _iwTollGate = tg;
    }

    /// <summary>
    /// Refuses to act unless velocity is at most 1. The camera script stays off until a toll
    /// callback turns it back on.
    /// </summary>
    public void OnTollGateBtn()
    {
        Drivetrain d = _localVehicle.GetComponent<Drivetrain>();
        if(d.velo > 1)
        {
            Notification.Add("You have to Stop!", true);
            return;
        }

        _vim.CameraScript.enabled = false;

        OverlayManager.Instance.DoCycle(delegate
        {
            UpdateWorldOrigin();
            _gmh.Toll.Show(_local.AdValue, _iwTollGate, _local.Ads.IsRewardedVideoReady(), OnBuyTollCallback, OnAdsTollCallback, OnCancelTollCallback);
        });
    }

    private void OnBuyTollCallback()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("id", _local.ActiveProfile.ID);
        p.Add("token", _local.Token);
        // The price is the ad value times the gate's multiplier. Example: 50 × 3 = 150.
        p.Add("amount", _local.AdValue * _iwTollGate.PriceInAdValue);
        _api.SendRequest("/pay/", p, OnPayTollCompleted);
    }

    private void OnAdsTollCallback()
    {
        _vim.CameraScript.enabled = true;
        _local.Ads.ShowRewardedVideo(delegate
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d.Add("id", _local.ActiveProfile.ID);
            d.Add("token", _local.Token);
            d.Add("consume", true);
            _api.SendRequest("/ad/", d, OnAdTollCompleted);
        });
    }

    /// <summary>
    /// Both the ad and paid paths store the refreshed token, open the gate, hide its button and,
    /// for ferries, call ActivateFerry.
    /// </summary>
    private void OnAdTollCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            if (_iwTollGate)
            {
                _iwTollGate.Open();
                _gmh.TollBtn.gameObject.SetActive(false);
                if(_iwTollGate.Ferry)
                {
                    ActivateFerry();
                }
            }
        }
        else
        {
            HandleResponseError(r);
        }
    }

    private void OnCancelTollCallback()
    {
        _vim.CameraScript.enabled = true;
    }

    private void OnPayTollCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            UpdateFunds(SSTools.GetDictInt("funds", r.Dict) - _local.Funds);
            if(_iwTollGate)
            {
                _iwTollGate.Open();
                _gmh.TollBtn.gameObject.SetActive(false);
                if(_iwTollGate.Ferry)
                {
                    ActivateFerry();
                }
            }
        }
        else if(r.Error == "errNoFunds")
        {
            Notification.Add("Not enough money!", true);
        }
        else
        {
            HandleResponseError(r);
        }
    }

    /// <summary>
    /// Activates the first IWChangeMap in the player's cell and grants a ticket. An international
    /// job moves to Progress 1, which OnChangeMap uses to redirect to the delivery map.
    /// </summary>
    private void ActivateFerry()
    {
        IWCell c = IWPlayer.Instance.Cell;
        if (c != null)
        {
            foreach (IWAsset a in c.Assets)
            {
                IWChangeMap m = a as IWChangeMap;
                if (m != null)
                {
                    m.Activate();
                    break;
                }
            }
        }
        if (_job != null && _job.International)
        {
            _job.Progress = 1;
        }
        VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
        vp.Ticket = true;
        _local.ServerSaved = false;
    }

    /// <summary>
    /// Saves the state inside the fade before the fuel dialog opens. The dialog receives the first
    /// tank's capacity and current level.
    /// </summary>
    public void OnFuelStationBtn()
    {
        Drivetrain d = _localVehicle.GetComponent<Drivetrain>();
        if(d.velo > 1)
        {
            Notification.Add("You have to Stop!", true);
            return;
        }

        if (d.fuelTanks.Length > 0)
        {
            _vim.CameraScript.enabled = false;

            FuelTank ft = d.fuelTanks[0];
            OverlayManager.Instance.DoCycle(delegate
            {
                UpdateWorldOrigin();
                VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
                vp.State = _vim.SerializeState();
                _local.Save(GameData);
                _gmh.BuyFuel.Show(ft.tankCapacity, ft.currentFuel, _local.FuelPrice, _local.AdValue, _local.Ads.IsRewardedVideoReady(), OnBuyFuelCallback, OnAdsFuelCallback, OnCancelFuelCallback);
            });
        }
    }

    /// <summary>
    /// The dialog passes the chosen amount as a boxed int.
    /// </summary>
    private void OnBuyFuelCallback(object args)
    {
        _vim.CameraScript.enabled = true;
        BuyFuel(true, (int)args);
    }

    private void OnAdsFuelCallback(object args)
    {
        _vim.CameraScript.enabled = true;
        _local.Ads.ShowRewardedVideo(delegate
        {
            BuyFuel(false, (int)args);
        });
    }

    private void OnCancelFuelCallback()
    {
        _vim.CameraScript.enabled = true;
    }

    private void CruiseCallback(object arg)
    {
        bool ison = (bool)arg;
        _gmh.CruiseControl.defaultColor = ison ? Color.blue : Color.white;
    }

    public void OnCruiseControl()
    {
        if(_localVehicle == null)
        {
            return;
        }

        _vim.SetCruiseControl(CruiseCallback);
    }

    /// <summary>
    /// The downward ray is cast before re-centring and decides whether the state is serialized or
    /// saved as empty. The state is saved before the help dialog opens.
    /// </summary>
    public void OnHelp()
    {
        OverlayManager.Instance.DoCycle(delegate
        {
            _gmh.QuitConfirm.SetActive(false);
            VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
            RaycastHit hit;
            bool g = Physics.Raycast(_vim.transform.position, Vector3.down, out hit, 20f, 4096);

            UpdateWorldOrigin();

            if (g)
            {
                vp.State = _vim.SerializeState();
            }
            else
            {
                vp.State = new Dictionary<string, object>();
            }
            _local.Save(GameData);
            _gmh.Help.Show(_local.AdValue, _local.Ads.IsRewardedVideoReady(), OnHelpPay, OnHelpAd, OnHelpCancel);
        });
    }

    private void OnHelpPay()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("id", _local.ActiveProfile.ID);
        p.Add("token", _local.Token);
        p.Add("amount", _local.AdValue);
        _api.SendRequest("/pay/", p, OnHelpPayCompleted);

    }

    /// <summary>
    /// When _checkFuel is still true, the out-of-fuel prompt has not appeared, so the vehicle is
    /// moved back onto the road and given 20 fuel. When it is false, the vehicle is refuelled in
    /// place and the check is re-armed. The funds delta is applied in the cycle's second callback.
    /// </summary>
    private void OnHelpPayCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            OverlayManager.Instance.DoCycle(delegate
            {
                if(_checkFuel)
                {
                    HelpResetVehicle();
                    _vim.AddFuel(20);
                }
                else
                {
                    _vim.AddFuel(20);
                    _checkFuel = true;
                }

                OnQuit_No();
            }, () => UpdateFunds(SSTools.GetDictInt("funds", r.Dict) - _local.Funds));
        }
        else if(r.Error == "errNoFunds")
        {
            Notification.Add("Not enough money!", true);
        }
        else
        {
            HandleResponseError(r);
        }
    }

    private void OnHelpAd()
    {
        _vim.CameraScript.enabled = true;

        _local.Ads.ShowRewardedVideo(delegate
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d.Add("id", _local.ActiveProfile.ID);
            d.Add("token", _local.Token);
            d.Add("consume", true);
            _api.SendRequest("/ad/", d, OnHelpAdCompleted);
        });
    }

    /// <summary>
    /// Same as the paid path, except that the refuel-in-place branch also re-centres the world
    /// origin.
    /// </summary>
    private void OnHelpAdCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            OverlayManager.Instance.DoCycle(delegate
            {
                if(_checkFuel)
                {
                    HelpResetVehicle();
                    _vim.AddFuel(20);
                }
                else
                {
                    UpdateWorldOrigin();
                    _checkFuel = true;
                    _vim.AddFuel(20);
                }

                OnQuit_No();
            });

        }
        else
        {
            HandleResponseError(r);
        }
    }

    private void OnHelpCancel()
    {
        _vim.CameraScript.enabled = true;
        OnQuit_No();
    }

    /// <summary>
    /// Chooses the cell's traffic entry on the _activeCellEntry side, falling back to the first
    /// entry. It then follows Destinations[0] past every waypoint tagged "NoTruckSpawn", and the
    /// vehicle is placed at the first untagged one.
    /// </summary>
    private void HelpResetVehicle()
    {
        TrafficSystem ts = TrafficSystem.Instance();
        if(ts)
        {
            ts.Clear();
        }
        IWCell c = IWPlayer.Instance.Cell;
        BetterList<IWRoadData> bl1 = new BetterList<IWRoadData>();
        BetterList<IWRoadData> bl2 = new BetterList<IWRoadData>();
        c.GetAllTrafficEntries(bl1, bl2);
        IWRoadData e = null;
        foreach(IWRoadData rd in bl1)
        {
            if(rd.direction == _activeCellEntry)
            {
                e = rd;
                break;
            }
        }
        if(e == null)
        {
            e = bl1[0];
        }

        TrafficWaypoint w = e.waypoint;
        while(w.tag == "NoTruckSpawn")
        {
            w = w.Destinations[0];
        }
        ResetVehiclePosition(w.Transf);
    }

    /// <summary>
    /// A temporary transform carries the target rotation. When a downward ray within 10 units hits,
    /// the position is snapped to the ground and raised 0.8 units. The transform is destroyed right
    /// after the vehicle is reset.
    /// </summary>
    private void ResetVehiclePosition(Transform location)
    {
        GameObject go = new GameObject("helpspawnpoint");
        go.transform.rotation = location.rotation;
        Vector3 p = location.position;

        RaycastHit hit;
        if(Physics.Raycast(p, Vector3.down, out hit, 10f, 4096))
        {
            go.transform.position = hit.point;
            go.transform.Translate(0.8f * Vector3.up);
        }
        _vim.ResetVehiclePosition(go.transform);
        DestroyImmediate(go);
    }


    /// <summary>
    /// Turns driving back on after the reward screen and adds the funds delta that the screen
    /// passes.
    /// </summary>
    private void OnRewardOk(object arg)
    {
        _vim.CameraScript.enabled = true;
        _vim.enabled = true;
        int funds = (int)arg;
        UpdateFunds(funds);
    }

    /// <summary>
    /// Plays a rewarded video, then reports it with consume false. If no video is ready, the reward
    /// screen's ad status is refreshed without granting the bonus.
    /// </summary>
    private void OnRewardBonus()
    {
        if(_local.Ads.IsRewardedVideoReady())
        {
            _local.Ads.ShowRewardedVideo(delegate
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("id", _local.ActiveProfile.ID);
                d.Add("token", _local.Token);
                d.Add("consume", false);
                _api.SendRequest("/ad/", d, OnRewardAdCompleted);
            });
        }
        else
        {
            _gmh.Reward.UpdateAdStatus(_local.Ads.IsRewardedVideoReady(), _local.AdValue, false);
        }
    }

    private void OnRewardAdCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            _gmh.Reward.UpdateAdStatus(_local.Ads.IsRewardedVideoReady(), _local.AdValue, true);
        }
        else
        {
            HandleResponseError(r);
        }
    }

    /// <summary>
    /// Only objects that were active are hidden and remembered, so OnAdjustSeatCompleted does not
    /// show anything that was hidden before.
    /// </summary>
    private void DisableUIState(GameObject go)
    {
        if(go.activeSelf)
        {
            go.SetActive(false);
            _uistate.Add(go, true);
        }
    }

    /// <summary>
    /// Hides the active input and closes the quit dialog, clearing its pause. It hides the banner
    /// and the HUD, then opens the seat editor, which calls OnAdjustSeatCompleted when it is done.
    /// </summary>
    public void OnAdjustSeat()
    {
        PlayerInput[(int)_local.InputMode].gameObject.SetActive(false);
        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1f;
        AudioListener.pause = false;

        _uistate.Clear();
        if(_local.IsAds())
        {
            _local.Ads.ShowBanner(false);
        }

        DisableUIState(_gmh.ExitButton.gameObject);
        DisableUIState(_gmh.DriverCamera.gameObject);
        DisableUIState(_gmh.Trailer.gameObject);
        DisableUIState(_gmh.FuelBtn.gameObject);
        DisableUIState(_gmh.FuelParent.gameObject);
        DisableUIState(_gmh.TollBtn.gameObject);
        DisableUIState(_gmh.GPS.gameObject);
        DisableUIState(_gmh.CruiseControl.gameObject);
        DisableUIState(_gmh.Wipers.gameObject);
        DisableUIState(_gmh.Headlights.gameObject);
        DisableUIState(_gmh.HeadlightBeam.gameObject);
        DisableUIState(_gmh.HandBrakeParent.gameObject);
        DisableUIState(_gmh.OperateAxleParent);
        DisableUIState(_gmh.Speed.gameObject);
        DisableUIState(_gmh.FundsParent);
        DisableUIState(_gmh.RouteDistance.gameObject);

        _gmh.AdjustSeat.Show(_vim, OnAdjustSeatCompleted);
    }

    private void OnAdjustSeatCompleted()
    {
        PlayerInput[(int)_local.InputMode].gameObject.SetActive(true);
        foreach(GameObject go in _uistate.Keys)
        {
            go.SetActive(true);
        }
        _uistate.Clear();
        if(_local.IsAds())
        {
            _local.Ads.ShowBanner(true);
        }
    }

    public void OnWipersButton()
    {
        if(!_vim)
        {
            return;
        }

        // The wiper state maps to a colour: 2 is blue, 1 is green and anything else is white.
        // UIButton.current is the button that was clicked.
        int i = _vim.OnWipers();
        UIButton b = UIButton.current;
        if(i == 2)
        {
            b.defaultColor = Color.blue;
        }
        else if(i == 1)
        {
            b.defaultColor = Color.green;
        }
        else
        {
            b.defaultColor = Color.white;
        }
    }

    public void OnStartRain()
    {
        if (!_vim)
        {
            return;
        }
        IWClimate.Instance.SwitchRain();
    }

    /// <summary>
    /// The argument is {start, toggle}. When rain starts, the vehicle's rain is paused if toggle is
    /// false and resumed if it is true.
    /// </summary>
    private void OnRainStateChanged(object arg)
    {
        object[] args = arg as object[];
        bool start = (bool)args[0];
        bool toggle = (bool)args[1];
        if (start)
        {
            _vim.StartRain(true);
            if (!toggle)
            {
                _vim.PauseRain();
            }
            else
            {
                _vim.ResumeRain();
            }
        }
        else
        {
            _vim.StartRain(false);
        }
    }

    /// <summary>
    /// Abandons the job. The first cargo centre in the current cell loses its parking, and light
    /// trucks get its pickup back. The cargo model goes to the pool under "c|&lt;Tag value&gt;" and
    /// the trailer under "t|&lt;BaseType&gt;". Finally the quit dialog is closed and the pause
    /// cleared.
    /// </summary>
    public void OnDitchCargo()
    {
        if(_vim != null && _vim.Cargo)
        {
            _job = null;
            CargoBase c = _vim.DetachCargo();

            _iw.HideDirectionArrows();
            IWCargoCell cc = IWPlayer.Instance.Cell as IWCargoCell;
            if(cc)
            {
                cc.ResetDirectionArrows();
                IWCargoCenter cp = null;
                foreach(IWAsset a in cc.Assets)
                {
                    cp = a as IWCargoCenter;
                    if(cp != null)
                    {
                        break;
                    }
                }
                if(cp)
                {
                    LightTruck lt = _vim as LightTruck;
                    if(lt != null)
                    {
                        cp.ActivatePickup(true);
                    }
                    cp.RemoveParking();
                }
            }

            GameObject cg = c.DetachCargo();
            c.Job = null;
            if(cg != null)
            {
                Tag t = cg.GetComponent<Tag>();
                ReleaseCacheObject("c|" + t.IntValue.ToString(), cg);
            }
            ReleaseCacheObject("t|" + c.BaseType().ToString(), c.gameObject);
            c.Reset();
            _job = null;
            _gmh.RouteDistance.gameObject.SetActive(false);
            _gmh.Trailer.gameObject.SetActive(false);
            OnQuit_No();
        }
    }

    public void OnHandBrake()
    {
        if(_vim != null)
        {
            bool hb = _vim.ToggleHandBrake();
            UILabel l = GameMenuHelper.Instance.HandBrake.GetComponentInChildren<UILabel>();
            l.color = hb  ? Color.red : Color.white;
        }
    }

    public void OnOperateAxle()
    {
        if(_vim != null)
        {
            _vim.OperateAxle();
        }
    }


    public bool NeedFreeRoad(Vector3 pos)
    {
        if(IWPlayer.Instance == null)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// GetTrailerPrefab can pick the prefab index through ref tidx. Example: type 3 with index 1 is
    /// pooled as "t|3|1". The cargo model is tagged with its cargo ID so the ditch path can rebuild
    /// its pool key.
    /// </summary>
    public GameObject SpawnTrailer(Job j, Vector3 pos, Vector3 rot, int tidx = -1)
    {
        GameObject trailer = GameData.GetTrailerPrefab((TrailerType)j.TrailerType, ref tidx);

        if(trailer)
        {
            GameObject t = CreateCacheObject("t|" + j.TrailerType.ToString() + "|" + tidx.ToString(), trailer, pos, Quaternion.Euler(rot));
            Trailer tr = t.GetComponent<Trailer>();
            tr.PrefabIdx = tidx;
            CargoProperties cp = GameData.GetCargo(j.CargoID);
            if(cp != null)
            {
                if(cp.Prefab)
                {
                    GameObject c = CreateCacheObject("c|" + j.CargoID.ToString(), cp.Prefab, Vector3.zero, Quaternion.identity);
                    c.GetComponent<Tag>().IntValue = cp.ID;
                    tr.AttachCargo(c);
                }

                if(cp.TrailerMaterial != null)
                {
                    // sharedMaterials returns an array copy, so the array is changed and assigned
                    // back for the override to take effect.
                    Material[] mats = tr.Renderer.sharedMaterials;
                    mats[cp.TrailerMaterialSlot] = cp.TrailerMaterial;
                    tr.Renderer.sharedMaterials = mats;
                }
            }
            tr.Job = j;

            return t;
        }

        return null;
    }

    /// <summary>
    /// TrailerType 0 spawns the plain light-cargo prefab under "t|-1". Otherwise it spawns the
    /// typed trailer prefab. A cargo material is applied to the trailer renderer when present and
    /// always to the cargo renderer.
    /// </summary>
    public GameObject SpawnLightCargo(Job j, Vector3 pos, Vector3 rot, int tidx = -1)
    {
        GameObject go = null;

        CargoProperties cp = GameData.GetCargo(j.CargoID);

        if(j.TrailerType != 0)
        {
            GameObject trailer = GameData.GetTrailerPrefab((TrailerType)j.TrailerType, ref tidx);
            go = CreateCacheObject("t|" + j.TrailerType.ToString() + "|" + tidx.ToString(), trailer, pos, Quaternion.Euler(rot));
        }
        else
        {
            go = CreateCacheObject("t|-1", LightCargoPrefab, pos, Quaternion.Euler(rot));
        }

        LightCargo cargo = go.GetComponent<LightCargo>();
        cargo.Job = j;

        if (cargo.Trailer != null)
        {
            LTTrailer trailer = cargo.Trailer;
            trailer.Job = j;
            trailer.PrefabIdx = tidx;
            if(trailer.Renderer != null && cp != null && cp.TrailerMaterial != null)
            {
                Material[] mats = trailer.Renderer.sharedMaterials;
                mats[cp.TrailerMaterialSlot] = cp.TrailerMaterial;
                trailer.Renderer.sharedMaterials = mats;
            }
        }
        if(cp != null && cp.TrailerMaterial != null)
        {
            Material[] mats = cargo.CargoRenderer.sharedMaterials;
            mats[cargo.MaterialSlot] = cp.TrailerMaterial;
            cargo.CargoRenderer.sharedMaterials = mats;
        }

        return go;
    }

    /// <summary>
    /// When the app is paused and no ad is showing, the quit dialog opens and the vehicle is saved
    /// in the same way as StartLevelLoad, without fuel or mileage. The pause is then passed to the
    /// ads handler, even while an ad is visible.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            if (!_local.Ads.IsAdVisible())
            {
                OnExitButton();

                if (_vim)
                {
                    VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);
                    RaycastHit hit;
                    if (Physics.Raycast(_vim.transform.position, Vector3.down, out hit, 20f, 4096))
                    {
                        IWCell cell = hit.collider.GetComponentInParent<IWCell>();
                        UpdateWorldOrigin(cell);
                        vp.State = _vim.SerializeState();
                        if (cell != null && !string.IsNullOrEmpty(vp.SpawnCell) && !vp.SpawnCell.StartsWith(cell.GetKey()))
                        {
                            vp.SpawnCell = cell.GetKey();
                        }
                    }
                    else
                    {
                        vp.State = new Dictionary<string, object>();
                    }
                    vp.SetClimate(IWClimate.Instance.Snow, IWClimate.Instance.Outside);
                    vp.WorldMap = _iw.MapName;

                    _local.Save(GameData);
                    _local.ServerSaved = false;
                }
            }
            _local.Ads.OnPause(pauseStatus);
        }
    }
}

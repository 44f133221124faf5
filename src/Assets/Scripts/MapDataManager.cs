/*
 * Loads game data from text assets and keeps it in memory. An episode-flow CSV becomes a list of
 * named nodes linked by previous and next names. A '#'-separated table holds Facebook post texts,
 * and a comma-separated table holds ad exceptions. Space-separated stage map files fill tile,
 * portal, cell and bomb lists and set board settings on BoardCommon. Progress per node (cleared
 * flag and best score) is binary-serialized into EncryptedPlayerPrefs, and on load only those two
 * fields are copied back onto nodes matched by name, so the CSV rows must exist before
 * LoadEpisodePref runs. The singleton's current map name, m_strMapFile, drives the parameterless
 * lookups, ReloadMap and SaveMap, which writes maps back in the same tag-then-values format the
 * parser reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System;

/// <summary>
/// Must stay serializable because SaveEpisodePref hands a List of these nodes to BinaryFormatter.
/// </summary>
[System.Serializable]
public class NodeEpisodeMap
{
    public bool Prev1Enabled = false;
    public string Name = string.Empty;
    public string Prev1 = string.Empty;
    public string Next1 = string.Empty;
    /// <summary>
    /// Always three slots; they stay null unless the CSV row has more than six columns.
    /// </summary>
    public string[] Quest = new string[3];
    public bool Cleared = false;
    /// <summary>
    /// Only this field and Cleared are restored from saved prefs; every other field always comes
    /// from the CSV.
    /// </summary>
    public int UserBestScore = 0;

    public NodeEpisodeMap ()
    {

    }

    /// <summary>
    /// Calls Trim on every argument, so passing null throws a NullReferenceException.
    /// </summary>
    public NodeEpisodeMap (string _nodeName, string _prev1, string _next1)
    {
        Name = _nodeName.Trim ();
        Prev1 = _prev1.Trim ();
        Next1 = _next1.Trim ();
    }
    
    /// <summary>
    /// Rows with fewer than three columns leave every field at its default. Quests come from
    /// columns 4 to 6, and column 3 is not read: "A,B,C,x,q1,q2,q3" gives Name A, Prev1 B, Next1 C
    /// and Quest q1,q2,q3.
    /// </summary>
    public NodeEpisodeMap (string[] _mapParse)
    {
        if (_mapParse.Length >= 3) {

            Name = _mapParse [0].Trim ();
            Prev1 = _mapParse [1].Trim ();
            Next1 = _mapParse [2].Trim ();
            
            if (_mapParse.Length > 6) {
                for (int i = 0; i < 3; ++i) {
                    Quest [i] = _mapParse [i + 4].Trim ();
                }
            }
        }
    }
}

public class FacebookPostMsg
{
    public string Name = string.Empty;
    public string Title = string.Empty;
    public string Msg = string.Empty;
    public string Picture = string.Empty;

    /// <summary>
    /// Fewer than four fields leaves all four strings empty; fields after the fourth are ignored.
    /// </summary>
    public FacebookPostMsg (string[] _mapParse)
    {
        if (_mapParse.Length >= 4) {
            Name = _mapParse [0].Trim ();
            Title = _mapParse [1].Trim ();
            Msg = _mapParse [2].Trim ();
            Picture = _mapParse [3].Trim ();
        }
    }
}

public class MapPreferences
{
    public enum MoveMatchType
    {
        MoveFreely,
        MatchOnly
    }

    /// <summary>
    /// Indexed by (int)MoveMatchType, so its order must match the enum.
    /// </summary>
    public static string[] MoveMatchTypeString = { "Free", "MatchOnly" };
    
    public enum LimitType
    {
        Move,
        Time
    }

    /// <summary>
    /// Indexed by (int)LimitType; the map parser and SaveMap both use these exact spellings.
    /// </summary>
    public static string [] LimitTypeString = { "Move", "Time" };
    
    public enum MissionType
    {
        None, Web, Color, Propolis, Jail, Wilt, RoyalJelly, MAX
    }

    /// <summary>
    /// Holds one entry for each mission from None to RoyalJelly and none for MAX. The parser casts
    /// the matching index back to MissionType, so the order must match the enum.
    /// </summary>
    public static string[] MissionTypeString = 
    { "None", "Web", "Color", "Propolis", "Jail", "Wilt", "RoyalJelly"
    };

    public enum MapPreferencesEnum
    {
        BgmMute,
        EffectMute,
        Lifes,
        LifeUpTime,
        Country,
        Nickname,
        Level,
        Exp,
        Rank7,
        Best7,

        MoveMatch, 
        Cols, 
        Rows, 
        Colors,
        
        LimitType,
        LimitValue,
        MissionType,
        MissionItems,
        MissionScore,
        
        Tiles,
        Portals,
        Cells,
        Bombs,
        
        EpisodeFlow,
        Gold,
        Item0,
        Item1,
        Item2,
        Item3,
        Item4,
        Item5,
        Item6,
        Item7,
        Item8,
        CurrentMap,
        AlarmEnable,
        
        DailyStampYear,
        DailyStampDayofyear,
        DailyStampOn,
        DailyStampEndDay,

        LastMap,

        // Gate params
        ProcessingGate,
        GateQuest,
        GateReachedTime,
        GateLastUnlockTime,
        GateState,

        PlayStore_Reviewed,

        MapPreferences_MAX
    };

    /// <summary>
    /// Indexed by (int)MapPreferencesEnum, so entries must stay in enum order. The strings serve
    /// both as tags in map files and as keys in EncryptedPlayerPrefs.
    /// </summary>
    public static string[] MapPreferencesString
        = { "BgmMute", "EffectMute","Lifes", "LifeUpTime", "Country", "Nickname", "Level", "Exp", "Rank7", "Best7", 
        "MoveMatch", "Cols", "Rows", "Colors",
        "LimitType", "LimitValue", "MissionType", "MissionItems", "MissionScore",
        "Tiles", "Portals", "Cells", "Bombs",
        "EpisodeFlow", "Gold", "Item0", "Item1", "Item2", "Item3", "Item4", "Item5", "Item6", "Item7",
        "Item8", "CurrentMap", "AlarmEnable",
        "DailyStampYear", "DailyStampDayofyear", "DailyStampOn", "DailyStampEndDay", "LastMap",
        // Gate params
        "ProcessingGate", "GateQuest", "GateReachedTime", "GateLastUnlockTime", "GateState",

        "PlayStore_Reviewed"
        };

}

// File Manager
public class MapDataManager : MonoBehaviour
{
    /// <summary>
    /// The integer in the first column of the ad exception table selects one of these values; MAX
    /// sizes m_AdException.
    /// </summary>
    public enum AdExceptionType
    {
        Default = 0,
        Ep_Fail,
        Sting_purchase,
        main2out,
        quest1open,

        MAX
    }

    /// <summary>
    /// Limits what LoadEpisodePref will deserialize to the node list, a node, a node array or a
    /// string array. Any other type named in the stream throws a SerializationException, which
    /// aborts the load.
    /// </summary>
    sealed class EpisodeFlowBinder : SerializationBinder
    {
        public override Type BindToType (string assemblyName, string typeName)
        {
            // Joins type and assembly names so Type.GetType can resolve an assembly-qualified
            // name.
            Type resolved = Type.GetType (typeName + ", " + assemblyName);
            if (resolved == typeof(List<NodeEpisodeMap>) || resolved == typeof(NodeEpisodeMap)
                || resolved == typeof(NodeEpisodeMap[]) || resolved == typeof(string[])) {
                return resolved;
            }
            throw new SerializationException ("Unexpected type in episode data : " + typeName);
        }
    }

    /// <summary>
    /// Order matters because the parser only searches tags at or after the last one it matched.
    /// Once "Cells" (index 10) is matched, a later "Colors" line is not recognized as a tag and its
    /// tokens are treated as cell data. Tiles, Portals, Cells and Bombs begin blocks of data lines.
    /// </summary>
    static MapPreferences.MapPreferencesEnum[] MapTags = 
        {
            MapPreferences.MapPreferencesEnum.Cols, MapPreferences.MapPreferencesEnum.Rows, MapPreferences.MapPreferencesEnum.Colors,
            MapPreferences.MapPreferencesEnum.LimitType, MapPreferences.MapPreferencesEnum.LimitValue,
            MapPreferences.MapPreferencesEnum.MissionType, MapPreferences.MapPreferencesEnum.MissionItems, MapPreferences.MapPreferencesEnum.MissionScore, 
            MapPreferences.MapPreferencesEnum.Tiles, MapPreferences.MapPreferencesEnum.Portals, MapPreferences.MapPreferencesEnum.Cells, MapPreferences.MapPreferencesEnum.Bombs
    };

    /// <summary>
    /// Cache used by GetInstance.
    /// </summary>
    static MapDataManager _instance = null;

    // FacebookPost.csv
    List<FacebookPostMsg> m_FacebookPostMsgs = new List<FacebookPostMsg>();


    /// <summary>
    /// One list per AdExceptionType. Every slot is null until ClearAdException runs, and AdExcepted
    /// treats a null slot as "not excepted".
    /// </summary>
    List<string>[] m_AdException = new List<string>[(int)AdExceptionType.MAX];

    /// <summary>
    /// m_strEpisode and m_strStage change only when LoadStageMap receives both values. A stage of
    /// "G" selects the gate handling there and in GetFacebookPost.
    /// </summary>
    public string m_strEpisode = string.Empty;
    public string m_strStage = string.Empty;

    /// <summary>
    /// Kept in CSV row order; FindMap returns the first node with a matching name.
    /// </summary>
    List<NodeEpisodeMap> m_EpisodeFlow = new List<NodeEpisodeMap>();
    
    const string g_strExtTxt = "txt";
    const string g_strDirMaps = "Maps";
    /// <summary>
    /// Length of "Maps/", stripped from Resources paths in LoadMapFile(int).
    /// </summary>
    public const int g_iDirMapsLength = 5;
    public static string g_strDotExtTxt = ".txt";
    /// <summary>
    /// Static, filled by LoadMapList with "Maps/&lt;asset name&gt;" paths; LoadMapFile(int) indexes
    /// into it.
    /// </summary>
    public static List<string> m_MapFileList = null;
    public static int m_MapFileCount = 0;

    /// <summary>
    /// Name of the map currently loaded or selected.
    /// </summary>
    [HideInInspector]
    public string m_strMapFile = string.Empty;
    
    /// <summary>
    /// After ProcessMapDataFromString, the portal, cell and bomb lists always hold
    /// BoardCommon.m_BoardSize entries; tiles hold whatever the file listed.
    /// </summary>
    [HideInInspector]
    public List<int> m_MapTiles = new List<int>();
    [HideInInspector]
    public List<int> m_MapPortals = new List<int>();
    [HideInInspector]
    public List<int> m_MapCells = new List<int>();
    [HideInInspector]
    public List<int> m_MapBombs = new List<int>();
    
    /// <summary>
    /// Evaluates to "/Resources/Maps/" and is appended to Application.dataPath.
    /// </summary>
    const string g_strDirResMap = "/Resources/"+ g_strDirMaps+"/";
    
    /// <summary>
    /// Returns the cached instance, otherwise the first MapDataManager in the scene, otherwise a
    /// component on a newly created GameObject.
    /// </summary>
    public static MapDataManager GetInstance(){
        if(_instance == null){
            _instance = (MapDataManager)FindObjectOfType(typeof(MapDataManager));
            if(_instance == null){
                _instance = new GameObject("MapDataManager").AddComponent<MapDataManager>();
            }
        }
        return _instance;
    }

    void ClearFacebookPostCSV ()
    {
        int iMax = m_FacebookPostMsgs.Count;
        for (int i = 0; i < iMax; ++i) {
            m_FacebookPostMsgs [i] = null;
        }
        m_FacebookPostMsgs.Clear ();
    }

    /// <summary>
    /// When the asset is missing, it returns early and leaves the previously loaded posts in place.
    /// </summary>
    public void LoadFacebookPostCSV ()
    {
        if (ConstantObj.Instance.FacebookPostCSV == null) {
            return;
        }
        ClearFacebookPostCSV ();
        ProcessFacebookPostCSV (ConstantObj.Instance.FacebookPostCSV.text);
    }

    void ProcessFacebookPostCSV (string _textData)
    {
        string[] lines = _textData.Split (new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 1; i < lines.Length; ++i) {
            string line = lines [i];
            string[] mapParse = line.Split (new string[] { "#" }, System.StringSplitOptions.None);
            if (mapParse.Length >= 4) {
                m_FacebookPostMsgs.Add (new FacebookPostMsg (mapParse));
            }
            else {
                Debug.LogError ("Parsing line[" + i + "] : " + line);
            }
        }
        LoadEpisodePref ();
    }

    /// <summary>
    /// Linear, case-sensitive search; returns -1 when no post has this name.
    /// </summary>
    int FindFacebookPost (string _MapName)
    {
        for (int i = 0; i < m_FacebookPostMsgs.Count; ++i) {
            if (_MapName == m_FacebookPostMsgs [i].Name) {
                return i;
            }
        }
        return -1;
    }

    public FacebookPostMsg GetFacebookPost (string _MapName)
    {
        int _mapIdx = FindFacebookPost (_MapName);
        if (_mapIdx != -1) {
            return m_FacebookPostMsgs [_mapIdx];
        }
        return null;
    }

    /// <summary>
    /// In gate mode it uses the gate being processed. If there is none, it uses the latest map, or
    /// that map's Prev1 when the latest stage is not "G". Otherwise it uses the current map.
    /// Returns null when no post matches.
    /// </summary>
    public FacebookPostMsg GetFacebookPost (bool _bGate = false)
    {
        string _mapName = string.Empty;
        if (_bGate) {
            _mapName = PlayerData.GetInstance ().m_strProcessingGate;
            
            if (string.IsNullOrEmpty (_mapName)) {
                _mapName = PlayerData.GetInstance ().m_strLatestMap;
                if (PlayerData.GetInstance().m_strLatestStage != "G") {
                    _mapName = GetMap (PlayerData.GetInstance().m_strLatestMap).Prev1;
                }
            }
        }
        else {
            _mapName = m_strMapFile;
        }
        return GetFacebookPost (_mapName);
    }


    /// <summary>
    /// Creates each list on the first call and clears it on later calls, so every slot is non-null
    /// afterwards.
    /// </summary>
    void ClearAdException ()
    {
        for (int i = 0; i < (int)AdExceptionType.MAX; ++i) {
            if (m_AdException [i] == null) {
                m_AdException [i] = new List<string> ();
            }
            else {
                m_AdException [i].Clear ();
            }
        }
    }

    /// <summary>
    /// When the asset is missing, it returns early and leaves the existing lists as they are.
    /// </summary>
    public void LoadAdException ()
    {
        if (ConstantObj.Instance.AdException == null) {
            return;
        }
        ClearAdException ();
        ProcessAdException (ConstantObj.Instance.AdException.text);
    }

    /// <summary>
    /// Skips the header line. Column 0 is the integer type, column 1 is not stored, and every
    /// column from 2 on is added to that type's list: "1,x,KR,JP" adds KR and JP under Ep_Fail.
    /// </summary>
    void ProcessAdException (string _textData)
    {
        string[] lines = _textData.Split (new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 1; i < lines.Length; ++i) {
            string line = lines [i];
            string[] mapParse = line.Split (new string[] { "," }, System.StringSplitOptions.None);
            int iType;
            if (mapParse.Length >= 3 && int.TryParse (mapParse [0], out iType)) {
                for (int j = 2; j < mapParse.Length; ++j) {
                    m_AdException [iType].Add (mapParse [j]);
                }
            }
            else {
                Debug.LogError ("Parsing line[" + i + "] : " + line);
            }
        }
    }

    /// <summary>
    /// Matches without regard to case: "kr" matches a stored "KR". Returns true if any entry equals
    /// the value.
    /// </summary>
    public bool AdExcepted (string _strval, AdExceptionType _type)
    {
        if (m_AdException [(int)_type] != null) {
            return (m_AdException [(int)_type].FindAll (s => s.Equals (_strval, StringComparison.OrdinalIgnoreCase)).Count > 0);
        }
        return false;
    }

    void ClearEpisodeFlow ()
    {
        int iMax = m_EpisodeFlow.Count;
        for (int i = 0; i < iMax; ++i) {
            m_EpisodeFlow [i] = null;
        }
        m_EpisodeFlow.Clear ();
    }

    /// <summary>
    /// Parses the CSV, which also reapplies saved progress, then selects the player's last map as
    /// the current map.
    /// </summary>
    public void LoadEpisodeFile ()
    {
        if (ConstantObj.Instance.EpisodeCSV == null) {
            return;
        }
        ClearEpisodeFlow ();
        ProcessEpisodeDataFromString (ConstantObj.Instance.EpisodeCSV.text);
        
        m_strMapFile = PlayerData.GetInstance ().GetLastMap ();
    }

    void ProcessEpisodeDataFromString (string _textData)
    {
        string[] lines = _textData.Split (new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 1; i < lines.Length; ++i) {
            string line = lines [i];
            string[] mapParse = line.Split (new string[] { "," }, System.StringSplitOptions.None);
            if (mapParse.Length >= 3) {
                m_EpisodeFlow.Add (new NodeEpisodeMap (mapParse));
            }
            else {
                Debug.LogError ("Parsing line[" + i + "] : " + line);
            }
        }
        LoadEpisodePref ();
    }

    int FindMap (string _MapName)
    {
        for (int i = 0; i < m_EpisodeFlow.Count; ++i) {
            if (_MapName == m_EpisodeFlow [i].Name) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns -1 when the current map name is not in the episode flow.
    /// </summary>
    public int GetMapIndex ()
    {
        return FindMap (m_strMapFile);
    }
    public int GetMapIndex (string _MapName)
    {
        return FindMap (_MapName);
    }

    /// <summary>
    /// Returns the live node rather than a copy, so changes to it are persisted by the next
    /// SaveEpisodePref.
    /// </summary>
    public NodeEpisodeMap GetMap (string _MapName)
    {
        int _mapIdx = FindMap (_MapName);
        if (_mapIdx != -1) {
            return m_EpisodeFlow [_mapIdx];
        }
        return null;
    }

    public NodeEpisodeMap GetMap ()
    {
        return GetMap (m_strMapFile);
    }

    /// <summary>
    /// Marks the node cleared, then looks up Next1 only to log a missing link, and saves the whole
    /// flow.
    /// </summary>
    public void SetStageCleared (NodeEpisodeMap mapNode)
    {
        mapNode.Cleared = true;

        NodeEpisodeMap mapNext = GetMap (mapNode.Next1);
        if (mapNext == null) {
            DeviceManager.GetInstance ().Log ("MapNode not found : " + mapNode.Next1, false);
        }
        
        SaveEpisodePref ();
    }
    
    /// <summary>
    /// Serializes the whole list, Base64-encodes the buffer and stores it under the "EpisodeFlow"
    /// key.
    /// </summary>
    void SaveEpisodePref ()
    {
        BinaryFormatter _binForm = new BinaryFormatter ();
        MemoryStream _memSt  = new MemoryStream ();
        _binForm.Serialize (_memSt, m_EpisodeFlow);

        EncryptedPlayerPrefs.SetString (MapPreferences.MapPreferencesString [(int)MapPreferences.MapPreferencesEnum.EpisodeFlow], Convert.ToBase64String (_memSt.GetBuffer ()));        
    }
    
    /// <summary>
    /// Merges by node name. Saved nodes no longer in the CSV are ignored, and CSV nodes absent from
    /// the save keep their defaults. An empty or missing key leaves every node untouched.
    /// </summary>
    void LoadEpisodePref ()
    {
        string _strSerializeData = EncryptedPlayerPrefs.GetString (MapPreferences.MapPreferencesString [(int)MapPreferences.MapPreferencesEnum.EpisodeFlow]);
        if (!string.IsNullOrEmpty (_strSerializeData)) {
            BinaryFormatter _binForm = new BinaryFormatter ();
            _binForm.Binder = new EpisodeFlowBinder ();
            List<NodeEpisodeMap> _loadEpiMap = (List<NodeEpisodeMap>)_binForm.Deserialize (new MemoryStream (Convert.FromBase64String (_strSerializeData)));
        
            for (int i = 0; i < _loadEpiMap.Count; ++i) {
                NodeEpisodeMap NowEpiMap = GetMap (_loadEpiMap [i].Name);
                if (NowEpiMap != null) {
                    NowEpiMap.Cleared = _loadEpiMap [i].Cleared;
                    NowEpiMap.UserBestScore = _loadEpiMap [i].UserBestScore;
                }
            }
        }
    }

    /// <summary>
    /// Reparses the current map with the stored episode and stage left unchanged.
    /// </summary>
    public void ReloadMap ()
    {
        LoadStageMap (m_strMapFile);
    }

    /// <summary>
    /// Episode and stage are updated only when both are non-empty; otherwise the previous values
    /// are kept. When the name is not among ConstantObj's maps, nothing is parsed. In that case, if
    /// the stage is "G" and the node exists but is not cleared, the gate is started before
    /// returning.
    /// </summary>
    public void LoadStageMap (string _mapName, string _strEpisode = "", string _stageName = "")
    {
        if (!string.IsNullOrEmpty (_strEpisode) && !string.IsNullOrEmpty (_stageName)) {
            m_strEpisode = _strEpisode;
            m_strStage = _stageName;
        }
        m_strMapFile = _mapName;
        
        int iStageIdx = GetStageMapIndex (_mapName);
        if (iStageIdx < 0) {
            if (m_strStage == "G") {
                NodeEpisodeMap _node = GetMap (m_strMapFile);
                if (_node != null && _node.Cleared == false) {
                    // first connect
                    PlayerData.GetInstance ().SetGateStart ();
                }
            }
            return;
        }

        TextAsset map = ConstantObj.Instance.m_Maps [iStageIdx];
        if (map != null) { 
            ProcessMapDataFromString (map.text);
        }
    }

    /// <summary>
    /// Compares asset names exactly; returns -1 when none match.
    /// </summary>
    public int GetStageMapIndex (string _mapName)
    {
        for (int i = 0; i < ConstantObj.Instance.m_Maps.Length; ++i) {
            if (ConstantObj.Instance.m_Maps [i].name == _mapName) {
                return i;
            }
        }
        return -1;
    }

    public static string getResMapPath ()
    {
        return Application.dataPath + g_strDirResMap;
    }

    /// <summary>
    /// Opens Windows Explorer with the map folder selected; the path's forward slashes are
    /// converted to backslashes for it.
    /// </summary>
    public static void ShowExplorerMapFolder ()
    {
        System.Diagnostics.Process.Start ("explorer.exe", "/select," + getResMapPath ().Replace ("/", "\\"));
    }

    static void CheckResMapDir ()
    {
        string strPath = getResMapPath ();
        if (!Directory.Exists (strPath)) {
            Directory.CreateDirectory (strPath);
        }
    }

    /// <summary>
    /// Loads every TextAsset under Resources/Maps only to record its name, then unloads each one.
    /// The static list is reused and cleared rather than replaced.
    /// </summary>
    public static void LoadMapList ()
    {
        UnityEngine.Object[] maps;

        maps = Resources.LoadAll (g_strDirMaps, typeof(TextAsset));
        
        if (m_MapFileList != null) {
            m_MapFileList.Clear ();
        }
        else {
            m_MapFileList = new List<string> ();
        }

        foreach (UnityEngine.Object map in maps) {
            m_MapFileList.Add (g_strDirMaps + "/" + ((TextAsset)map).name);
        }
        
        m_MapFileCount = m_MapFileList.Count;
        
        foreach (UnityEngine.Object map in maps) {
            Resources.UnloadAsset (map);
        }
    }

    /// <summary>
    /// Only the upper bound is checked. The "Maps/" prefix is removed so m_strMapFile holds the
    /// bare name.
    /// </summary>
    public void LoadMapFile (int _MapIdx)
    {
        if (_MapIdx < m_MapFileCount) {
            TextAsset map = Resources.Load (m_MapFileList [_MapIdx]) as TextAsset;
            
            if (map != null) {
                m_strMapFile = m_MapFileList [_MapIdx].Substring (g_iDirMapsLength);
                ProcessMapDataFromString (map.text);
            }
        }
    }

    /// <summary>
    /// Reads a file from disk by path. An empty path clears the current name and leaves the map
    /// lists untouched.
    /// </summary>
    public void LoadMapFile (string _strFilePath)
    {
        if (_strFilePath != string.Empty) {
            StreamReader stread = new StreamReader (_strFilePath);
            string mapText = stread.ReadToEnd ();
            stread.Close ();

            m_strMapFile = System.IO.Path.GetFileNameWithoutExtension (_strFilePath);
                
            ProcessMapDataFromString (mapText);
        }
        else {
            m_strMapFile = string.Empty;
        }
    }

    /// <summary>
    /// Lines split on "\n", and tokens on spaces and "\r", so CRLF files parse the same. A line
    /// whose first token matches a tag at or after the last matched tag sets a value. Any other
    /// line adds its integers to the list of the last matched tag, but only for Tiles, Portals,
    /// Cells or Bombs. Lines before the first tag count against Cols and are ignored.
    /// </summary>
    void ProcessMapDataFromString (string mapText)
    {
        string[] lines = mapText.Split (new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        
        m_MapTiles.Clear ();
        m_MapPortals.Clear ();
        m_MapCells.Clear ();
        m_MapBombs.Clear ();
        
        // Mission items and type are reset so a map without those tags does not inherit them.
        // Colors, limit and mission score keep their previous values when their tags are absent.
        BoardCommon.GetInstance().m_MissionItems.Clear();
        BoardCommon.GetInstance().m_MissionType = MapPreferences.MissionType.None;

        int iBegin = 0;
        for (int i = 0; i < lines.Length; ++i) {
            string[] mapParse = lines [i].Split (new string[] { " ", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            
            bool bFind = false;

            if (mapParse.Length > 0) {
                // Starting at iBegin makes tag lookup move forward only through MapTags.
                for (int j = iBegin; !bFind && j < MapTags.Length; ++j) {
                    MapPreferences.MapPreferencesEnum ePref = MapTags [j];

                    if (mapParse [0] == MapPreferences.MapPreferencesString [(int)ePref]) {
                        bFind = true;
                        iBegin = j;
                        
                        switch (ePref) {
                        case MapPreferences.MapPreferencesEnum.Cols:
                            break;
                        case MapPreferences.MapPreferencesEnum.Rows:
                            break;
                        case MapPreferences.MapPreferencesEnum.Colors:
                            // Expects the value as the second token; int.Parse throws on
                            // non-numeric text.
                            BoardCommon.GetInstance().m_MaxColors = int.Parse(mapParse[1]);
                            break;
                        case MapPreferences.MapPreferencesEnum.LimitType:
                            // Any value other than "Move" selects Time.
                            if (mapParse[1] == MapPreferences.LimitTypeString [(int)MapPreferences.LimitType.Move]) {
                                BoardCommon.GetInstance().m_LimitType = MapPreferences.LimitType.Move;
                            }
                            else {
                                BoardCommon.GetInstance().m_LimitType = MapPreferences.LimitType.Time;
                            }
                            break;
                        case MapPreferences.MapPreferencesEnum.LimitValue:
                            BoardCommon.GetInstance().m_LimitValue = int.Parse(mapParse[1]);
                            break;
                        case MapPreferences.MapPreferencesEnum.MissionType:
                            // An unknown name leaves the mission at None, as set at the start of
                            // parsing.
                            for(int MType=0; MType < MapPreferences.MissionTypeString.Length; ++MType)
                            {
                                if (mapParse[1] == MapPreferences.MissionTypeString[MType])
                                {
                                    BoardCommon.GetInstance().m_MissionType = (MapPreferences.MissionType)MType;
                                    break;
                                }
                            }
                            break;
                        case MapPreferences.MapPreferencesEnum.MissionItems:
                            // Copies every token after the tag: "MissionItems 3 0 5" gives [3, 0,
                            // 5]. The list was cleared above, so values are in practice appended.
                            for(int MItem=0; MItem < mapParse.Length - 1; ++MItem)
                            {
                                if (BoardCommon.GetInstance().m_MissionItems.Count < MItem+1)
                                {
                                    BoardCommon.GetInstance().m_MissionItems.Add(int.Parse(mapParse[MItem+1]));
                                }else{
                                    BoardCommon.GetInstance().m_MissionItems[MItem] = int.Parse(mapParse[MItem+1]);
                                }
                            }
                            break;
                        case MapPreferences.MapPreferencesEnum.MissionScore:
                            BoardCommon.GetInstance().m_MissionScore = int.Parse(mapParse[1]);
                            break;
                        case MapPreferences.MapPreferencesEnum.Tiles:
                            break;
                        case MapPreferences.MapPreferencesEnum.Cells:
                            break;
                        case MapPreferences.MapPreferencesEnum.Bombs:
                            break;
                        }
                        break;
                    }
                }
            }
            // Not a tag line, so its tokens belong to the block opened by the last matched tag.
            if (!bFind) {
                switch (MapTags [iBegin]) {
                case MapPreferences.MapPreferencesEnum.Tiles:
                    for (int j = 0; j < mapParse.Length; ++j) {
                        m_MapTiles.Add (int.Parse (mapParse [j].Trim ()));
                    }
                    break;
                case MapPreferences.MapPreferencesEnum.Portals:
                    for (int j = 0; j < mapParse.Length; ++j) {
                        m_MapPortals.Add (int.Parse (mapParse [j].Trim ()));
                    }
                    break;
                case MapPreferences.MapPreferencesEnum.Cells:
                    for (int j = 0; j < mapParse.Length; ++j) {
                        m_MapCells.Add (int.Parse (mapParse [j].Trim ()));
                    }
                    break;
                case MapPreferences.MapPreferencesEnum.Bombs:
                    for (int j = 0; j < mapParse.Length; ++j) {
                        m_MapBombs.Add (int.Parse (mapParse [j].Trim ()));
                    }
                    break;
                }
            }
        }
        
        // A portal or bomb list of the wrong size is replaced by m_BoardSize zeros.
        if (m_MapPortals.Count != BoardCommon.m_BoardSize) {
            m_MapPortals.Clear ();
            for (int i = 0; i < BoardCommon.m_BoardSize; ++i) {
                m_MapPortals.Add (0);
            }
        }
        // Cells are rebuilt from tile types, which reads m_MapTiles[i] for every board index, so
        // the tile list needs at least m_BoardSize entries here.
        if (m_MapCells.Count != BoardCommon.m_BoardSize) {
            m_MapCells.Clear ();
            for (int i = 0; i < BoardCommon.m_BoardSize; ++i) {
                m_MapCells.Add ((int)BoardTile.GetCellType_DefendOnTile ((TileType)m_MapTiles [i]));
            }
        }
        if (m_MapBombs.Count != BoardCommon.m_BoardSize) {
            m_MapBombs.Clear ();
            for (int i = 0; i < BoardCommon.m_BoardSize; ++i) {
                m_MapBombs.Add (0);
            }
        }
    }

    /// <summary>
    /// Sets the current name, then appends ".txt" unless the name already contains it. The file is
    /// written under the Resources map folder in the order the parser expects.
    /// </summary>
    public void SaveMap (string _filename)
    {
        m_strMapFile = _filename;

        if (!_filename.Contains (g_strDotExtTxt)) {
            _filename += g_strDotExtTxt;
        }
        
        StringBuilder sb = new StringBuilder ();
        
        // Fixed at 9 by 9, so each of the four lists must hold at least 81 entries. Cols and Rows
        // are written as 9 regardless of board data.
        int MapWidth = 9;
        int MapHeight = 9;
        
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Cols, MapWidth.ToString ()));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Rows, MapHeight.ToString ()));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Colors, BoardCommon.GetInstance().m_MaxColors.ToString()));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.LimitType, MapPreferences.LimitTypeString[(int)BoardCommon.GetInstance().m_LimitType]));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.LimitValue, BoardCommon.GetInstance().m_LimitValue.ToString()));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.MissionType, MapPreferences.MissionTypeString[(int)BoardCommon.GetInstance().m_MissionType]));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.MissionItems, BoardCommon.GetInstance().m_MissionItems));
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.MissionScore, BoardCommon.GetInstance().m_MissionScore.ToString()));
        
        // An empty value produces "Tiles \r\n"; the parser drops the trailing space, so only the
        // tag token remains.
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Tiles, string.Empty));
        
        int index = 0;
        for (int i = 0; i < MapHeight; ++i) {
            for (int j = 0; j < MapWidth; ++j) {
                // Each row is written as nine values separated by spaces, followed by "\r\n".
                sb.Append (m_MapTiles [index]);
                sb.Append (" ");
                index++;
            }
            sb.Append ("\r\n");
        }
        
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Portals, string.Empty));
        index = 0;
        for (int i = 0; i < MapHeight; ++i) {
            for (int j = 0; j < MapWidth; ++j) {
                sb.Append (m_MapPortals [index]);
                sb.Append (" ");
                index++;
            }
            sb.Append ("\r\n");
        }
        
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Cells, string.Empty));
        index = 0;
        for (int i = 0; i < MapHeight; ++i) {
            for (int j = 0; j < MapWidth; ++j) {
                sb.Append (m_MapCells [index]);
                sb.Append (" ");
                index++;
            }
            sb.Append ("\r\n");
        }
        
        sb.Append (MapPreferences2String (MapPreferences.MapPreferencesEnum.Bombs, string.Empty));
        
        index = 0;
        for (int i = 0; i < MapHeight; ++i) {
            for (int j = 0; j < MapWidth; ++j) {
                sb.Append (m_MapBombs [index]);
                sb.Append (" ");
                index++;
            }
            sb.Append ("\r\n");
        }
        
        StreamWriter sw = new StreamWriter (Path.Combine (getResMapPath (), _filename));
        sw.Write (sb.ToString ());
        sw.Close ();
    }
    

    /// <summary>
    /// Builds one tag line: Colors with "5" gives "Colors 5\r\n".
    /// </summary>
    static string MapPreferences2String (MapPreferences.MapPreferencesEnum e,
                                                string _value)
    {
        StringBuilder sb = new StringBuilder ();
        sb.Append (MapPreferences.MapPreferencesString [(int)e]);
        sb.Append (" ");
        sb.Append (_value);
        sb.Append ("\r\n");
        return sb.ToString ();
    }

    /// <summary>
    /// Builds the tag followed by space-separated values: [3, 0, 5] gives "MissionItems 3 0 5\r\n";
    /// an empty list gives the tag alone.
    /// </summary>
    static string MapPreferences2String (MapPreferences.MapPreferencesEnum e,
                                                List<int> _intArray)
    {
        StringBuilder sb = new StringBuilder ();
        sb.Append (MapPreferences.MapPreferencesString [(int)e]);
        for(int i=0; i < _intArray.Count; ++i)
        {
            sb.Append (" ");
            sb.Append (_intArray[i]);
        }
        sb.Append ("\r\n");
        return sb.ToString ();
    }
}

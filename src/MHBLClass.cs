/*
 * Holds static switches and session state for an MHBL feature, picks the bundle, prefab and scene
 * from two version flags, reads feature settings from a CMS config list, and sends tracking
 * events. Settings start from field defaults, and ReadConfigCMS overwrites only the keys present
 * in APIRequest.instance.dataConfig.data.configs, so it needs that data loaded first. UI code sets
 * the static enum fields (click type, footer section, swipe, tab, form step) and then calls a
 * tracking method, which turns that state into an event name and a channel value. Each event goes
 * both to Firebase Analytics and to DataManager.Instance.TrackingForBabilalaServer, but only when
 * UsingFirebaseAuth.instance.isAvailable is true and Define.isPC() is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MHBLClass
{
    /// <summary>
    /// Shared static slots for bundle responses in the BundleMHBL shape defined below.
    /// </summary>
    public static BundleMHBL bundleMHBL;
    public static BundleMHBL bundleMHBLVersion3;
    /// <summary>
    /// Picks the bundle name from the two version flags. VER2 on with NORMAL_VER3 off gives
    /// mhblNormalVer2, VER2 off with NORMAL_VER3 on gives mhblNormalVer4, and both on or both off
    /// fall through to mhblNormalVer2. With the field defaults (false, true) the result is
    /// mhblNormalVer4.
    /// </summary>
    public static string getNameBundle()
    {
        if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) return "mhblNormalVer2";
        else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) return "mhblNormalVer4";
        return "mhblNormalVer2";
    }    
    /// <summary>
    /// Uses the same flag table as getNameBundle, so the prefab name always carries the same
    /// version number as the bundle name; keep the two methods in step when adding a version.
    /// </summary>
    public static string getPrefabName()
    {
        if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) return "MHBL_Normal_Version2";
        else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) return "MHBL_Normal_Version4";
        return "MHBL_Normal_Version2";
    }

    /// <summary>
    /// Only when NonVipInstall.isNone() is true and at least one version flag is on does it open
    /// SCENE_MHBL_NORMAL_VER_2, which is loaded for version 2 and version 3 alike; every other case
    /// goes to SCENE_HOME_ACCOUNT.
    /// </summary>
    public static void MoveMHBL()
    {
        if (NonVipInstall.isNone())
        {
            if (IS_ON_MHBL_VER2 || IS_ON_MHBL_NORMAL_VER3) Define.loadScene(Define.SCENE_MHBL_NORMAL_VER_2);
            else Define.loadScene(Define.SCENE_HOME_ACCOUNT);
        }
        else {
            Define.loadScene(Define.SCENE_HOME_ACCOUNT);
        }
    }

    /// <summary>
    /// Session state set by UI code before a tracking call. Each field starts at None, and its enum
    /// member name, via ToString, becomes the channel sent with the event; this field is the
    /// channel for both footer and keep-user events.
    /// </summary>
    public static MHBL2_CTA_FOOTER_SESSION mhbl2CTAFooterSession = MHBL2_CTA_FOOTER_SESSION.None;
    public static MHBL2_SWIPE mhbl2Swipe = MHBL2_SWIPE.None;
    public static MHBL2_TAB mhbl2Tab = MHBL2_TAB.None;
    public static MHBL2_FORM23 mhbl2Form23 = MHBL2_FORM23.None;
    /// <summary>
    /// Read by the CTA dispatchers to choose between footer and keep-user events; FORM_1 and None
    /// produce no footer or keep-user event in any of them.
    /// </summary>
    public static MHBL2_TYPE_CLICK mhbl2TypeClick = MHBL2_TYPE_CLICK.None;

    /// <summary>
    /// NONE is the starting value of the download state.
    /// </summary>
    public static MHBL_STATE_DOWNLOAD stateDownload = MHBL_STATE_DOWNLOAD.NONE;
    public static string versionForce = string.Empty;

    public enum MHBL_STATE_DOWNLOAD
    {
        DOWNLOADING,
        ERROR,
        SUCCESS,
        NONE
    }

    /// <summary>
    /// Member names are sent verbatim as channel strings, so renaming a member changes the tracked
    /// data; None is the initial state.
    /// </summary>
    public enum MHBL2_CTA_FOOTER_SESSION
    {
        CTA_Form1,
        CTA_Footer_Section3,
        CTA_Footer_Section4,
        CTA_Footer_Section5,
        CTA_Footer_Section6,
        CTA_Footer_Section7,
        CTA_Footer_Section8,
        Click_Popup_Keepuser,
        Close_Popup_Keepuser,
        ClickBack,
        None
    }

    /// <summary>
    /// Steps of form 2 and form 3 reported through Tracking_Normal_MHBL2_Form23; None makes that
    /// method return without logging.
    /// </summary>
    public enum MHBL2_FORM23
    {
        Form2_showup,
        Form2_clickPH,
        Form2_clickTE,
        Form2_close,
        Form3_showup,
        Form3_warning,
        Form3_PH_verify,
        Form3_PH_nonverify,
        Form3_close,
        Form3_finish,
        Form3_All,
        None
    }

    /// <summary>
    /// Swipe sources; None makes Tracking_Normal_MHBL2_Slide_Swipe return without logging.
    /// </summary>
    public enum MHBL2_SWIPE
    {
        BannerSlide_Swipe,
        SectionSlide_Swipe,
        None
    }

    /// <summary>
    /// Menu tabs; None makes Tracking_Normal_MHBL2_MenuBar_Click return, and any other member name
    /// becomes its channel.
    /// </summary>
    public enum MHBL2_TAB
    {
        Menu_Tab1,
        Menu_Tab2,
        Menu_Tab3,
        Menu_Tab4,
        None
    }

    public enum MHBL2_TYPE_CLICK
    {
        FORM_1,
        FOOTER,
        KEEP_USER,
        None
    }

    /// <summary>
    /// One bundle entry: a name and version plus one string per platform (android, ios, pc);
    /// nothing in this class chooses between the platform fields.
    /// </summary>
    public class Bundle
    {
        public string name { get; set; }
        public string android { get; set; }
        public string ios { get; set; }
        public string pc { get; set; }
        public string version { get; set; }
    }
    public class DataBundle
    {
        public List<Bundle> bundle { get; set; }
    }
    /// <summary>
    /// Response wrapper pairing a result code and message with a DataBundle that lists the entries.
    /// </summary>
    public class BundleMHBL
    {
        public int resultCode { get; set; }
        public string message { get; set; }
        public DataBundle data { get; set; }
    }

    /// <summary>
    /// Copies CMS settings into the static fields. Each key is found with List.Find and a
    /// case-sensitive exact match, so the first entry with that key wins and a missing key leaves
    /// the field at its current value. Flags turn on only for values that read ON in any case: "on"
    /// or "On" gives true, "yes" or "1" gives false, and an empty value gives false. String
    /// settings keep the value as given, or take a fixed default when empty.
    /// </summary>
    public static void ReadConfigCMS()
    {
        // The whole chain from APIRequest.instance down to configs is dereferenced without checks,
        // so the config response has to be in place before this runs.
        List<NodeConfig> configs = APIRequest.instance.dataConfig.data.configs;

        //-------- KEY: IS_ON_MHBL2_FORM1_ADDRESS
        NodeConfig config = configs.Find(x => x.key.Equals("IS_ON_MHBL2_FORM1_ADDRESS"));
        if (config != null)
        {
            // An empty value turns the flag off, which differs from its field default of true.
            if (string.IsNullOrEmpty(config.value)) MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS = false;
            else MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS = config.value.ToUpper().Equals("ON");
        }

        // The key IS_ON_MHBL2_FORM2 feeds the field IS_ON_MHBL2_FORM2_VER, so key and field names
        // differ here.
        config = configs.Find(x => x.key.Equals("IS_ON_MHBL2_FORM2"));
        if (config != null)
        {
            if (string.IsNullOrEmpty(config.value)) MHBLClass.IS_ON_MHBL2_FORM2_VER = false;
            else MHBLClass.IS_ON_MHBL2_FORM2_VER = config.value.ToUpper().Equals("ON");
        }

        config = configs.Find(x => x.key.Equals("NORMAL_MHBL2_FORM3_WARNING_AGE"));
        if (config != null)
        {
            // An empty value resets this field to "18-100", the same as its field default, as the
            // empty-value resets further down do.
            if (string.IsNullOrEmpty(config.value)) MHBLClass.NORMAL_MHBL2_FORM3_WARNING_AGE = "18-100";
            else MHBLClass.NORMAL_MHBL2_FORM3_WARNING_AGE = config.value;
        }

        config = configs.Find(x => x.key.Equals("NORMAL_MHBL2_FORM3_VERIFY_AGE"));
        if (config != null)
        {
            // Age ranges are stored as text; nothing here checks their form, so "21-50" and "abc"
            // are both kept as given.
            if (string.IsNullOrEmpty(config.value)) MHBLClass.NORMAL_MHBL2_FORM3_VERIFY_AGE = "21-50";
            else MHBLClass.NORMAL_MHBL2_FORM3_VERIFY_AGE = config.value;
        }

        // The switches IS_ON_MHBL_VER2 and IS_ON_MHBL_NORMAL_VER3, which choose bundle, prefab,
        // scene and event names, are not among the keys read here.
        config = configs.Find(x => x.key.Equals("IS_ON_MHBL_NORMAL_FORM23_VER3"));
        if (config != null)
        {
            if (string.IsNullOrEmpty(config.value)) MHBLClass.IS_ON_MHBL_NORMAL_FORM23_VER3 = false;
            else MHBLClass.IS_ON_MHBL_NORMAL_FORM23_VER3 = config.value.ToUpper().Equals("ON");
        }

        config = configs.Find(x => x.key.Equals("NORMAL_MHBL_FORM3_VERIFY_AGE_VER3"));
        if (config != null)
        {
            if (string.IsNullOrEmpty(config.value)) MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3 = "18-100";
            else MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3 = config.value;
        }
                

        config = configs.Find(x => x.key.Equals("IS_MHBL_NORMAL_FORM2_TE_VER3"));
        if (config != null)
        {
            // Parsed the same way as the other ON/OFF flags; its final value is also written to
            // the log at the end of this method.
            if (string.IsNullOrEmpty(config.value)) MHBLClass.IS_MHBL_NORMAL_FORM2_TE_VER3 = false;
            else MHBLClass.IS_MHBL_NORMAL_FORM2_TE_VER3 = config.value.ToUpper().Equals("ON");
        }

        config = configs.Find(x => x.key.Equals("NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID"));
        if (config != null)
        {
            // An empty value restores "3-8", the same as the field default.
            if (string.IsNullOrEmpty(config.value)) MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID = "3-8";
            else MHBLClass.NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID = config.value;
        }
        // Both values are written with LogError, so they show as errors in the Unity console each
        // time the config is read.
        Debug.LogError("is_mhbl_normal_form2_te_ver3:   "+IS_MHBL_NORMAL_FORM2_TE_VER3);
        Debug.LogError("normal_mhbl_form3_verify_age_ver3_kid:   " + NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID);
    }

    /// <summary>
    /// Defaults in force until ReadConfigCMS runs. With IS_ON_MHBL_VER2 false and
    /// IS_ON_MHBL_NORMAL_VER3 true, every flag-dependent name resolves to its version-three choice.
    /// </summary>
    public static bool IS_ON_MHBL_VER2 = false;
    public static bool IS_ON_MHBL2_FORM1_ADDRESS = true;
    public static bool IS_ON_MHBL2_FORM2_VER = true;
    public static string NORMAL_MHBL2_FORM3_WARNING_AGE = "18-100";
    public static string NORMAL_MHBL2_FORM3_VERIFY_AGE = "21-50";

    /// <summary>
    /// Starts as PH; nothing in this class changes it.
    /// </summary>
    public static TYPE_FORM2_USER typeForm2User = TYPE_FORM2_USER.PH;

    public enum TYPE_FORM2_USER
    {
        PH,
        TE
    }

    public static bool IS_ON_MHBL_NORMAL_VER3 = true;
    public static bool IS_ON_MHBL_NORMAL_FORM23_VER3 = true;
    public static string NORMAL_MHBL_FORM3_VERIFY_AGE_VER3 = "18-100";
    public static bool IS_MHBL_NORMAL_FORM2_TE_VER3 = true;
    public static string NORMAL_MHBL_FORM3_VERIFY_AGE_VER3_KID = "3-8";

    /// <summary>
    /// Routes a CTA click by mhbl2TypeClick to the footer or keep-user event; FORM_1 and None log
    /// nothing here.
    /// </summary>
    public static void Tracking_Normal_MHBL2_CTA_Click()
    {        
        switch (MHBLClass.mhbl2TypeClick)
        {
            case MHBLClass.MHBL2_TYPE_CLICK.FOOTER:
                Tracking_Normal_MHBL2_Click_CTA_Footer();
                break;
            case MHBLClass.MHBL2_TYPE_CLICK.KEEP_USER:
                Tracking_Normal_MHBL2_ClickCTA_KeepUser();
                break;
        }
    }

    /// <summary>
    /// Like every tracking method here, this does nothing unless Firebase auth is available and the
    /// app is not on PC. The event name is set only when exactly one of IS_ON_MHBL_VER2 and
    /// IS_ON_MHBL_NORMAL_VER3 is on: an MHBL2 name for the first, an MHBL3 name for the second.
    /// </summary>
    public static void Tracking_Normal_MHBL2_Click_CTA_Session1()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_Click_CTA_Session1";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_Click_CTA_Session1";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name);


            // The same event is mirrored to the server as a string map whose trigger_event key
            // carries the name given to Firebase.
            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    /// <summary>
    /// Sends mhbl2CTAFooterSession as the channel. It is not reset here, so the caller must set it
    /// before each click, or the section from the previous click, e.g. CTA_Footer_Section3, is sent
    /// again.
    /// </summary>
    public static void Tracking_Normal_MHBL2_Click_CTA_Footer()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_Click_CTA_Footer";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_Click_CTA_Footer";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key; the two keys here are fixed and distinct.
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    /// <summary>
    /// Keep-user clicks reuse mhbl2CTAFooterSession as their channel, so values such as
    /// Click_Popup_Keepuser arrive through that same field.
    /// </summary>
    public static void Tracking_Normal_MHBL2_ClickCTA_KeepUser()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_Click_CTA_KeepUser";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_Click_CTA_KeepUser";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    /// <summary>
    /// Always logs the session-one form-one event first, then adds the footer or keep-user form-one
    /// event by mhbl2TypeClick. A FOOTER click yields two events, while FORM_1 or None yields only
    /// the first.
    /// </summary>
    public static void Tracking_Normal_MHBL2_CTA_Form1()
    {        
        Tracking_Normal_MHBL2_CTA_Session1_Form1();
        switch (MHBLClass.mhbl2TypeClick)
        {
            case MHBLClass.MHBL2_TYPE_CLICK.FOOTER:
                Tracking_Normal_MHBL2_CTA_Footer_Form1();
                break;
            case MHBLClass.MHBL2_TYPE_CLICK.KEEP_USER:
                Tracking_Normal_MHBL2_CTA_KeepUser_Form1();
                break;
        }
    }

    /// <summary>
    /// Carries no channel parameter, unlike the footer and keep-user form-one variants.
    /// </summary>
    public static void Tracking_Normal_MHBL2_CTA_Session1_Form1()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_Session1_Form1";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_Session1_Form1";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name);
            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    public static void Tracking_Normal_MHBL2_CTA_Footer_Form1()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_Footer_Form1";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_Footer_Form1";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    public static void Tracking_Normal_MHBL2_CTA_KeepUser_Form1()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_KeepUser_Form1";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_KeepUser_Form1";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }


    /// <summary>
    /// FORM_1 returns at once and None matches no case, so only footer and keep-user clicks produce
    /// a form-two event.
    /// </summary>
    public static void Tracking_Normal_MHBL2_CTA_Form2()
    {
        if (MHBLClass.mhbl2TypeClick == MHBLClass.MHBL2_TYPE_CLICK.FORM_1) return;

        switch (MHBLClass.mhbl2TypeClick)
        {            
            case MHBLClass.MHBL2_TYPE_CLICK.FOOTER:
                Tracking_Normal_MHBL2_CTA_Footer_Form2();
                break;
            case MHBLClass.MHBL2_TYPE_CLICK.KEEP_USER:
                Tracking_Normal_MHBL2_CTA_KeepUser_Form2();
                break;
        }
    }

    public static void Tracking_Normal_MHBL2_CTA_Footer_Form2()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_Footer_Form2";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_Footer_Form2";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }

    }

    /// <summary>
    /// Channel comes from mhbl2CTAFooterSession, the same field the footer variant reads.
    /// </summary>
    public static void Tracking_Normal_MHBL2_CTA_KeepUser_Form2()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_KeepUser_Form2";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_KeepUser_Form2";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    /// <summary>
    /// Same routing as the form-two dispatcher, sending form-three events instead.
    /// </summary>
    public static void Tracking_Normal_MHBL2_CTA_Form3()
    {
        if (MHBLClass.mhbl2TypeClick == MHBLClass.MHBL2_TYPE_CLICK.FORM_1) return;
        
        switch (MHBLClass.mhbl2TypeClick)
        {
            case MHBLClass.MHBL2_TYPE_CLICK.FOOTER:
                Tracking_Normal_MHBL2_CTA_Footer_Form3();
                break;
            case MHBLClass.MHBL2_TYPE_CLICK.KEEP_USER:
                Tracking_Normal_MHBL2_CTA_KeepUser_Form3();
                break;
        }
    }

    public static void Tracking_Normal_MHBL2_CTA_Footer_Form3()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_Footer_Form3";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_Footer_Form3";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }


    }

    public static void Tracking_Normal_MHBL2_CTA_KeepUser_Form3()
    {
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_CTA_KeepUser_Form3";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_CTA_KeepUser_Form3";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2CTAFooterSession.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2CTAFooterSession.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    /// <summary>
    /// Returns before the availability check when mhbl2Swipe is None; otherwise the swipe member
    /// name, e.g. BannerSlide_Swipe, is the channel.
    /// </summary>
    public static void Tracking_Normal_MHBL2_Slide_Swipe()
    {
        if (MHBLClass.mhbl2Swipe == MHBL2_SWIPE.None) return;

        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_Slide_Swipe";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_Slide_Swipe";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2Swipe.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2Swipe.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }


    }
    /// <summary>
    /// A tab member name such as Menu_Tab2 becomes the channel; None skips logging entirely.
    /// </summary>
    public static void Tracking_Normal_MHBL2_MenuBar_Click()
    {
        if (MHBLClass.mhbl2Tab == MHBLClass.MHBL2_TAB.None) return;

        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_MenuBar_Click";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_MenuBar_Click";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2Tab.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2Tab.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }

    }
    /// <summary>
    /// One event name covers every form 2 and form 3 step; the step itself travels only in the
    /// channel, e.g. Form3_finish.
    /// </summary>
    public static void Tracking_Normal_MHBL2_Form23()
    {
        if (MHBLClass.mhbl2Form23 == MHBLClass.MHBL2_FORM23.None) return;

        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL2_Form23";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "Normal_MHBL3_Form23";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", MHBLClass.mhbl2Form23.ToString());

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", MHBLClass.mhbl2Form23.ToString());
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }

    }

    //----Ver 2---

    public static void Tracking_MHBL_Ver2_COD()
    {
        // The channel is read before the availability check, so this method needs
        // DataManager.Instance.babilalaState even on PC or when Firebase is unavailable.
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
       
        // Event names in this group drop the Normal prefix: MHBL_Ver2_COD or MHBL_Ver3_COD by the
        // version flags.
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver2_COD";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver3_COD";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }

    /// <summary>
    /// Follows the COD pattern: channel from babilalaState.channelInfoParent, name chosen by the
    /// version flags.
    /// </summary>
    public static void Tracking_MHBL_Ver2_Form1()
    {
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
        
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver2_Form1";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver3_Form1";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);
            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }

    }

    /// <summary>
    /// Non-TE form-two event; the TE path has its own method with a fixed name.
    /// </summary>
    public static void Tracking_MHBL_Ver2_Form2()
    {
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
        
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver2_Form2";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver3_Form2";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }
    /// <summary>
    /// Uses a fixed version-three name whatever the version flags are, unlike the flag-dependent
    /// form events around it.
    /// </summary>
    public static void Tracking_MHBL_Ver2_Form2_TE()
    {
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
        
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = "MHBL_Ver3_Form2_TE";
            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }
    /// <summary>
    /// Flag-dependent like the form-one and form-two events, giving MHBL_Ver2_Form3 or
    /// MHBL_Ver3_Form3.
    /// </summary>
    public static void Tracking_MHBL_Ver2_Form3()
    {
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
       
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = string.Empty;
            if (MHBLClass.IS_ON_MHBL_VER2 && !MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver2_Form3";
            else if (!MHBLClass.IS_ON_MHBL_VER2 && MHBLClass.IS_ON_MHBL_NORMAL_VER3) event_name = "MHBL_Ver3_Form3";

            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }

    }

    /// <summary>
    /// Fixed name as with the form-two TE event; only the form step differs.
    /// </summary>
    public static void Tracking_MHBL_Ver2_Form3_TE()
    {
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
        
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = "MHBL_Ver3_Form3_TE";
            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }
    /// <summary>
    /// Like the TE events, its name does not depend on the version flags, so it is logged as
    /// MHBL_Ver3_View even when version 2 is the active switch.
    /// </summary>
    public static void Tracking_MHBL_Ver3_View()
    {
        string channel = DataManager.Instance.babilalaState.channelInfoParent.ToString();
        
        if (UsingFirebaseAuth.instance.isAvailable && !Define.isPC())
        {
            string event_name = "MHBL_Ver3_View";
            Firebase.Analytics.FirebaseAnalytics.LogEvent(event_name, "channel", channel);

            Dictionary<string, string> eventsFirebase = new Dictionary<string, string>();
            eventsFirebase.Add("trigger_event", event_name);
            eventsFirebase.Add("channel", channel);
            DataManager.Instance.TrackingForBabilalaServer(eventsFirebase);
        }
    }
}

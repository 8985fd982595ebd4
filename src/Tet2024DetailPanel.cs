/*
 * Shows a holiday event sticker board for 2024 or 2025, placing the stickers the user owns on a
 * background for that year and saving their tapped state and positions on leaving.
 * InitTetEventDetail stores the year, the owned ids and the saved positions, then activates the
 * object, and OnEnable builds the board in a fixed order. OnClickBack stores tapped ids in
 * PlayerPrefs and sends positions to the server. The callback deactivates the panel, and OnDisable
 * then destroys the created items.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links a sticker id to the sprite shown for it on the board.
/// </summary>
[System.Serializable]
public class TetEventItem
{
    public int stickerId;
    public Sprite itemImage;
}

public class Tet2024DetailPanel : MonoBehaviour
{
    [SerializeField] AudioSource fxSource;
    [SerializeField] AudioClip ting;


    [SerializeField] ParticleSystem fireworkObject;
    [SerializeField] GameObject itemPrefab;
    [SerializeField] Transform rootOnBg;
    [SerializeField] Image bg;
    [SerializeField] Sprite bg2024;
    [SerializeField] Sprite bg2025;
    [SerializeField] List<TetEventItem> collection2024;
    [SerializeField] List<TetEventItem> collection2025;

    /// <summary>
    /// Ids the user has tapped, loaded from and saved to PlayerPrefs separately for each year.
    /// </summary>
    private List<int> clickedItems;
    /// <summary>
    /// Positions keyed by sticker id as a string, each an array of x, y and an unused 0; the
    /// dictionary is shared by reference with the caller.
    /// </summary>
    private Dictionary<string, float[]> posSticker;
    private List<Tet2024StickerItem> items;

    private string mYear;
    private TetEvent2024 eventData;

    /// <summary>
    /// Must be called while the object is inactive, because OnEnable reads the year, event data and
    /// positions set here, and SetActive(true) on an object that is already active does not run
    /// OnEnable again.
    /// </summary>
    public void InitTetEventDetail(string yearString,TetEvent2024 dataEvent, Dictionary<string, float[]> listPos){
        mYear = yearString;
        eventData = dataEvent;

        posSticker = listPos;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Order matters: clicked ids must be loaded and items created before PlayBeginItemAnimation
    /// and SetItemsPosition read them.
    /// </summary>
    private void OnEnable() {


        ShowBG();
        GetClickedItems();
        ShowItems();
        PlayBeginItemAnimation();
        SetItemsPosition();
    }

    /// <summary>
    /// Destroys the created stickers so the next enable builds them again from scratch.
    /// </summary>
    private void OnDisable() {
        foreach (Tet2024StickerItem item in items){
            Destroy(item.gameObject);
        }

        items.Clear();
    }

    private void OnDestroy() {

        // Null when the board was shown before any saved positions had arrived.
        posSticker?.Clear();
        posSticker = null;
        eventData = null;

        items.Clear();
        items = null;
        
    }

    private void ShowBG(){
        if(mYear.Equals(PanelSticker.TET2024)){
            bg.sprite = bg2024;
        }
        else if(mYear.Equals(PanelSticker.TET2025)){
            bg.sprite = bg2025;
        }
    }
    
    private void ShowItems()
    {
        items = new List<Tet2024StickerItem>();
        Tet2024StickerItem item;
        int itemId;
        // Example: owned ids [7, 7, 9] create two items, named 7 and 9.
        if (eventData.dataEvent.Count > 0)
        {
            //Loại bỏ nếu bị trùng giá trị
            List<int> stickerIds = eventData.dataEvent.Distinct().ToList();
            for (int i = 0; i < stickerIds.Count; i++)
            {
                itemId = stickerIds[i];
                GameObject obj = Instantiate(itemPrefab, rootOnBg);
                obj.name = itemId.ToString();
                item = obj.GetComponent<Tet2024StickerItem>();
                item.SetId(itemId);
                item.SetSprite(GetSpriteById(itemId));
                items.Add(item);
                obj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Looks up the sprite in the collection for the panel's year; an unknown year returns null.
    /// </summary>
    private Sprite GetSpriteById(int mId){
        if(mYear.Equals(PanelSticker.TET2024)){
            return collection2024.FirstOrDefault(x => x.stickerId == mId).itemImage;
        }else if(mYear.Equals(PanelSticker.TET2025)){
            return collection2025.FirstOrDefault( y => y.stickerId == mId).itemImage;
        }else
            return null;
    }

    /// <summary>
    /// Reads a comma-separated id list, skips parts that are not integers and removes duplicates.
    /// Example: "3,5,x,3" gives [3, 5].
    /// </summary>
    private void GetClickedItems(){
        clickedItems = new List<int>();
        string sClickedItems = "";
        if(mYear.Equals(PanelSticker.TET2024))
            sClickedItems = PlayerPrefs.GetString(PanelSticker.TET2024_INTERACTION_ITEMS,"");
        else if(mYear.Equals(PanelSticker.TET2025))
            sClickedItems = PlayerPrefs.GetString(PanelSticker.TET2025_INTERACTION_ITEMS,"");
        if(!string.IsNullOrEmpty(sClickedItems)){
            
            string[] clickedIds = sClickedItems.Split(',');
            int value = 0;
            foreach(string clicked in clickedIds){
                if(int.TryParse(clicked, out value)){
                    clickedItems.Add(value);
                }
            }
            clickedItems = clickedItems.Distinct().ToList();
        }
        
    }    

    /// <summary>
    /// Writes the ids back comma-separated; any year other than 2025 is written to the 2024 key.
    /// </summary>
    private void SaveClickedItems(){
        string strClickedItems = string.Join(",", clickedItems.Select(i => i.ToString()).ToArray());
        if(mYear.Equals(PanelSticker.TET2025))
            PlayerPrefs.SetString(PanelSticker.TET2025_INTERACTION_ITEMS,strClickedItems);
        else
            PlayerPrefs.SetString(PanelSticker.TET2024_INTERACTION_ITEMS,strClickedItems);
    }

    /// <summary>
    /// Negative ids, including the default -1, and ids already present are ignored; the list is
    /// saved only by OnClickBack.
    /// </summary>
    public void SetClickItem(int id = -1){
        if(id >= 0 && !clickedItems.Contains(id)){
            clickedItems.Add(id);
        }
    }

    /// <summary>
    /// Only stickers that were not tapped before get the scale animation when shown.
    /// </summary>
    private void PlayBeginItemAnimation(){
        if( items != null && items.Count > 0){
            foreach (var item in items) {
                int itemId = item.GetStickerID();
                if (itemId >= 0 && !clickedItems.Contains(itemId)){
                    item.PlayScaleAnimOnStart = true;
                }
            }
        }
    }


    /// <summary>
    /// Applies a saved position only when the id key exists and its array holds at least x and y;
    /// other items keep the position the prefab gives them.
    /// </summary>
    private void SetItemsPosition() {
        if(posSticker != null && posSticker.Count > 0) {
            foreach (var item in items) {
                var itemID = item.GetStickerID();
                var itemIDString = item.GetStickerIDString();
                if (itemID >= 0) {
                    if (posSticker.ContainsKey(itemIDString)) {
                        var pos = posSticker[itemID.ToString()];
                        if (pos.Length >= 2) {
                            Vector2 savedPos = new Vector2(pos[0], pos[1]);
                            item.SetPosition(savedPos);
                        }
                    }
                }
            }
        }
    }


    public void PlayTing(){
        fxSource.Play();
    }

    public void PlayFireworkEffect(Vector3 pos = default(Vector3)){
        fireworkObject.transform.position = pos;
        fireworkObject.Play();
    }

    // Event

    public void OnClickBack(){
        SaveClickedItems();
        SaveStickersPosition();
    }

    /// <summary>
    /// Rebuilds the position map from each item's current anchored position, reusing the dictionary
    /// passed in, so the caller's copy is cleared and refilled.
    /// </summary>
    private void SaveStickersPosition() {
        if(posSticker!=null){
            posSticker.Clear();
        }else{
            posSticker = new Dictionary<string, float[]>();
        }

        for(int i=0; i<items.Count; i++) {
            {
                

                Vector2 pos = (Vector2)items[i]?.GetComponent<RectTransform>().anchoredPosition;
                float[] stickerPos = new float[] {
                    pos.x,
                    pos.y,
                    0
                };
                string itemId = items[i].GetStickerIDString();
                if (posSticker.ContainsKey(itemId))
                    posSticker[itemId] = stickerPos;
                else
                    posSticker.Add(itemId, stickerPos);
                    
            }
        }
        // Serialized with Newtonsoft.Json as an object keyed by the id strings.
        string strSticker = JsonConvert.SerializeObject(posSticker);

        // With at least one item and a known year, the map is stored on PanelSticker and sent to
        // the server, and the callback hides the panel; otherwise the panel is hidden directly.
        if(posSticker.Count > 0) {
            if (mYear.Equals(PanelSticker.TET2024)) {
                PanelSticker.instance.dataTet2024 = posSticker;
                StartCoroutine(
                    APIRequest.instance.ApiUpdateUserSetting(PanelSticker.EVENT2024_POSITION, "1", strSticker,
                        CallbackApiUpdateUserSetting));
            }
            else if (mYear.Equals(PanelSticker.TET2025)) {
                PanelSticker.instance.dataTet2025 = posSticker;
                StartCoroutine(
                        APIRequest.instance.ApiUpdateUserSetting(PanelSticker.EVENT2025_POSITION, "1", strSticker,
                        CallbackApiUpdateUserSetting));
            }

            else
                CallbackApiUpdateUserSetting(false);
        }else
            CallbackApiUpdateUserSetting(false);
    }

    /// <summary>
    /// The result is ignored: the panel is deactivated either way, which runs OnDisable.
    /// </summary>
    private void CallbackApiUpdateUserSetting(bool isSuccess) {
        gameObject.SetActive(false);
    }
}

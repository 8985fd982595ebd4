/*
 * Builds the category screen from two API fetches made in order when the screen starts. The first
 * gives the category rows: each becomes a row object with a tile per item and a closing "Show full
 * list" tile, whose click opens that row's full list. The second gives the category games, placed
 * as tiles in their own row. PlaceItem is the single place a category tile gets its data and click
 * handler, for the rows and for the full list alike. A failed fetch skips its list without retry
 * or message. The out-of-free popup is a new instance on each call.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The category screen: fetches the category rows and the category games, places a tile per
/// item (a "show full list" tile closes each row), opens a row's full list, and shows the
/// out-of-free popup.
/// </summary>
public class CategoryManager : MonoBehaviour
{
    public Transform rowRoot;
    public Transform gameRow;
    public GameObject rowPrefab;
    public CategoryItem itemPrefab;
    public CategoryItemGameUnit gamePrefab;
    public GameObject panelFullList;
    public Transform fullListContent;
    public Text fullListTitle;
    public GameObject panelOutOfFreeCategory;
    public Transform popupRoot;

    private void Start()
    {
        LoadLists().Forget();
    }

    /// <summary>
    /// The games are fetched only after the rows' request has finished, whether or not it
    /// succeeded.
    /// </summary>
    async UniTaskVoid LoadLists()
    {
        if (await APIRequest.instance.TaskGetCategories())
        {
            foreach (CategoryInfo row in APIRequest.instance.dataCategories.data)
            {
                GameObject rowObject = Instantiate(rowPrefab, rowRoot);
                rowObject.name = row.name;
                rowObject.GetComponentInChildren<Text>().text = row.name;
                foreach (CategoryItemData data in row.items)
                {
                    PlaceItem(data, row.id, row.type, row.name, rowObject.transform);
                }
                // The closing tile is built from an item with id -1, so it goes through PlaceItem
                // like the others; its item click listener is then removed and replaced, so a tap
                // opens the full list instead of an item.
                CategoryItem showFull = PlaceItem(new CategoryItemData { id = -1, name = "Show full list" }, row.id, row.type, row.name, rowObject.transform);
                showFull.name = "ShowFull";
                Button button = showFull.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(showFull.OnClickShowFullDetailBtn);
            }
        }
        if (await APIRequest.instance.TaskGetCategoryGames())
        {
            foreach (CategoryItemData data in APIRequest.instance.categoryListGame.data)
            {
                CategoryItemGameUnit game = Instantiate(gamePrefab, gameRow);
                game.name = "Game" + data.id;
                game.id = data.id;
                game.platform_Id = data.platform_id;
                game.urlImg = data.thumb;
                game.SetName(data.name);
                game.GetComponent<Button>().onClick.AddListener(game.OnClickItemGame);
            }
        }
    }

    /// <summary>
    /// Copies the item's fields onto a new tile and adds its click listener before FillData runs.
    /// The tile is returned so callers can change it further.
    /// </summary>
    CategoryItem PlaceItem(CategoryItemData data, int categoryId, int ctgType, string categoryTypeName, Transform parent)
    {
        CategoryItem item = Instantiate(itemPrefab, parent);
        item.name = "Item" + data.id;
        item.categoryId = categoryId;
        item.categoryTypeName = categoryTypeName;
        item.ctgType = ctgType;
        item.id = data.id;
        item.itemName = data.name;
        item.urlImg = data.thumb;
        item.duration = data.duration;
        item.ctgStatus = data.status;
        item.isUsingPresentImage = data.is_gift;
        item.GetComponent<Button>().onClick.AddListener(item.OnClickItemButton);
        item.FillData();
        return item;
    }

    /// <summary>Opens a row's full list (fetched again, every item of the row).</summary>
    public void StartCallAPIDetail(int categoryId, int ctgType, string categoryTypeName)
    {
        ShowFullList(categoryId, ctgType, categoryTypeName).Forget();
    }

    async UniTaskVoid ShowFullList(int categoryId, int ctgType, string categoryTypeName)
    {
        // On a failed fetch the panel is left as it was: its old tiles stay and it is not opened.
        if (!await APIRequest.instance.TaskGetCategoryDetail(categoryId)) return;
        foreach (Transform child in fullListContent)
        {
            Destroy(child.gameObject);
        }
        fullListTitle.text = categoryTypeName;
        panelFullList.SetActive(true);
        foreach (CategoryItemData data in APIRequest.instance.categoryDataList.data)
        {
            PlaceItem(data, categoryId, ctgType, categoryTypeName, fullListContent).isItemInAPIList = true;
        }
    }

    public void ShowPanelOutOfFreeCategory()
    {
        Instantiate(panelOutOfFreeCategory, popupRoot).SetActive(true);
    }
}

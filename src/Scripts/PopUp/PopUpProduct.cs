/*
 * Builds and refreshes the product list for one floor. CreatePopUp instantiates, for each
 * ContentManager segment, a category header, a locked overlay, and one product row with a small
 * spacer per product, keeping references in segmentItems. InitPopUp stores the floor and a
 * selection callback, then UpdatePopUp sets each segment and row from
 * FloorManager.productsUnlocked. In that collection the pair (segment, -1) marks an unlocked
 * segment and (segment, product id) an owned product. UnlockCustomers buys a segment with current
 * money and refreshes, and Select hands a chosen row back through the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class PopUpProduct : Singleton<PopUpProduct>
{
    public RectTransform container;
    public Transform categoryPreFab;
    public Transform productPreFab;
    public Transform comboPreFab;
    public Transform comboHeadLine;
    public Transform segmentLockedPreFab;
    public Transform spacerPreFab;
    public Transform spacerSmallPreFab;
    public ScrollRect scrollRect;
    public ContentSizeFitter contentSizeFitter;
    public VerticalLayoutGroup verticalLayoutGroup;

    public FloorBase _floor;

    [System.Serializable]
    public struct ProductItemStruct
    {
        public ProductItem productItem;
        public List<ComboHeadLineItem> comboHeadItems;
        public List<ComboItem> comboItems;
    }

    /// <summary>
    /// References to the objects created for one segment, so UpdatePopUp can toggle them without
    /// searching the hierarchy.
    /// </summary>
    [System.Serializable]
    public struct SegmentItemStruct
    {
        public List<ProductItemStruct> productItems;
        public List<Transform> spacerItems;
        public SegmentLockedItem lockedItem;
    }

    UnityEngine.Events.UnityAction<int, int> _selectAction;

    /// <summary>
    /// Indexed by segment in ContentManager's order. It is filled by CreatePopUp, which must run
    /// before UpdatePopUp or SetUpgrade.
    /// </summary>
    public List<SegmentItemStruct> segmentItems;

    public TextMeshProUGUI floorText;

    bool firstOpen = true;

    [HideInInspector]
    public Transform arrow;
    public Transform arrowTransform;

    public void InitPopUp(FloorBase pFloor, UnityEngine.Events.UnityAction<int, int> pAction)
    {
        // pAction receives the segment and product index when a row is chosen.
        _selectAction = pAction;
        _floor = pFloor;

        UpdatePopUp();

        // floorNumber is zero-based, so floor 0 shows as FLOOR 1.
        floorText.text = "FLOOR " + (pFloor.floorNumber + 1).ToString();

        // Only the first opening scrolls to the top; later openings keep the current scroll
        // position.
        if(firstOpen)
        {
            ResetScrollPosition();
            firstOpen = false;
        }
    }

    public void ResetScrollPosition(){
        // In a ScrollRect a vertical normalized position of 1 is the top of the list.
        scrollRect.normalizedPosition = new Vector2(0,1);
    }

    public void SetUpgrade(bool pUpgrade, int pSegment, int pProduct)
    {
        segmentItems[pSegment].productItems[pProduct].productItem.SetUpgrade(pUpgrade);
    }

    public void UpdatePopUp()
    {
        for(int i = 0; i < Singleton<ContentManager>.Instance.productSegments.Count; i++)
        {
            //CHECK IF SEGMENT IS ALREADY UNLOCKED
            if(Singleton<FloorManager>.Instance.productsUnlocked.ContainsKeyValue(i,-1))
            {
                // Unlocked segment: the overlay is hidden and its rows, spacers and combos are
                // shown.
                segmentItems[i].lockedItem.gameObject.SetActive(false);
                segmentItems[i].productItems.SetProductVisible(true);
                segmentItems[i].spacerItems.SetTransformVisible(true);
                segmentItems[i].SetCombosVisible(true);
            }
            else
            {
                segmentItems[i].lockedItem.gameObject.SetActive(true);
                segmentItems[i].productItems.SetProductVisible(false);
                segmentItems[i].spacerItems.SetTransformVisible(false);

                // Segment 0 has no previous segment, so its overlay state is left as it is. A
                // later segment can be bought only when the segment before it is unlocked and the
                // floor count reaches four times its index. Example: segment 2 needs segment 1 and
                // at least 8 floors.
                if(i > 0)
                {
                    if(Singleton<FloorManager>.Instance.productsUnlocked.ContainsKeyValue(i-1,-1) && Singleton<FloorManager>.Instance.allFloors.Count >= i * 4)
                    {
                        segmentItems[i].lockedItem.GetComponent<SegmentLockedItem>().SetUnlocked(true);
                    }
                    else
                    {
                        segmentItems[i].lockedItem.GetComponent<SegmentLockedItem>().SetUnlocked(false);
                    }
                }
            }
            // Each row takes one of three states. The row matching the floor's segment and product
            // index is selected, an owned product offers select, and anything else is dimmed and
            // offers buy or shows locked.
            for(int j = 0; j < segmentItems[i].productItems.Count; j++)
            {
                int productID = Singleton<ContentManager>.Instance.productSegments[i].myProducts[j].id;
                // The floor's productID is compared with the row index j, while ownership below is
                // checked with the product's id.
                if (_floor.productID == j && _floor.segmentID == i)
                {
                    segmentItems[i].productItems[j].productItem.selectButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.selectedButton.SetActive(true);
                    segmentItems[i].productItems[j].productItem.buyButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.lockedButton.SetActive(false);
                    segmentItems[i].productItems[j].comboItems.SetComboVisible(true);
                    segmentItems[i].productItems[j].comboHeadItems.SetComboHeadVisible(true);
                    segmentItems[i].productItems[j].productItem.productImage.color = Color.white;
                }
                else if(Singleton<FloorManager>.Instance.productsUnlocked.ContainsKeyValue(i,productID))
                {
                    segmentItems[i].productItems[j].productItem.selectButton.SetActive(true);
                    segmentItems[i].productItems[j].productItem.selectedButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.buyButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.lockedButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.productImage.color = Color.white;
                    segmentItems[i].productItems[j].comboItems.SetComboVisible(true);
                    segmentItems[i].productItems[j].comboHeadItems.SetComboHeadVisible(true);
                }
                else
                {
                    segmentItems[i].productItems[j].productItem.selectButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.selectedButton.SetActive(false);
                    segmentItems[i].productItems[j].productItem.productImage.color = new Color(0,0,0,0.5f);

                    segmentItems[i].productItems[j].comboItems.SetComboVisible(false);
                    segmentItems[i].productItems[j].comboHeadItems.SetComboHeadVisible(false);

                    // Products are bought in order: row j offers buy only when the product in row
                    // j-1 is owned, and the first row always offers buy. Example: owning only the
                    // first product gives the second row a buy button and the third a locked one.
                    if(j > 0)
                    {
                        productID = Singleton<ContentManager>.Instance.productSegments[i].myProducts[j-1].id;
                        if(!Singleton<FloorManager>.Instance.productsUnlocked.ContainsKeyValue(i,productID))
                        {
                            segmentItems[i].productItems[j].productItem.buyButton.SetActive(false);
                            segmentItems[i].productItems[j].productItem.lockedButton.SetActive(true);
                        }
                        else
                        {
                            segmentItems[i].productItems[j].productItem.buyButton.SetActive(true);
                            segmentItems[i].productItems[j].productItem.lockedButton.SetActive(false);
                        }
                    }
                    else
                    {
                        segmentItems[i].productItems[j].productItem.buyButton.SetActive(true);
                        segmentItems[i].productItems[j].productItem.lockedButton.SetActive(false);
                    }
                }
            }
        }

        // Rebuilds the layout at once, so sizes match the rows toggled above in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(container);
    }

    /// <summary>
    /// pCustomer is a segment index and also indexes the customer values. With too little money
    /// nothing happens.
    /// </summary>
    public void UnlockCustomers(int pCustomer)
    {
        if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(Singleton<ValueLibrary>.Instance.mallLibrary.allCustomerValues[pCustomer].customerBuyCostBig))
        {
            if (!Singleton<FloorManager>.Instance.productsUnlocked.ContainsKeyValue(pCustomer, -1))
            {
                // The -1 entry is what UpdatePopUp reads as an unlocked segment.
                Singleton<FloorManager>.Instance.productsUnlocked.Add(pCustomer, -1);
            }

            Singleton<FloorManager>.Instance.currentMoney.Sub(Singleton<ValueLibrary>.Instance.mallLibrary.allCustomerValues[pCustomer].customerBuyCostBig);

            // Both cash displays are refreshed after the subtraction, then the popup redraws
            // before UpdateCustomerPool runs.
            Singleton<GuiManager>.Instance.UpdateCash();
            Singleton<FloorManager>.Instance.UpdateMoney();

            UpdatePopUp();

            Singleton<FloorManager>.Instance.UpdateCustomerPool();

            MasterAudio.PlaySound("CelestaUp");
        }
    }

    public void CreatePopUp()
    {
        segmentItems = new List<SegmentItemStruct>();
        for (int i = 0; i < Singleton<ContentManager>.Instance.productSegments.Count; i++)
        {
            SegmentItemStruct tempSegmentItem = new SegmentItemStruct();
            ProductItemStruct tempProductItem = new ProductItemStruct();

            tempSegmentItem.productItems = new List<ProductItemStruct>();
            tempSegmentItem.spacerItems = new List<Transform>();

            // Creation order inside container sets the on-screen order: header, overlay, each
            // product followed by its small spacer, and one more small spacer after the segment.
            Transform tempCategory = Instantiate(categoryPreFab, container.transform);
            tempCategory.localScale = Vector3.one;
            tempCategory.GetComponent<CategoryItem>().categoryText.text = Singleton<ContentManager>.Instance.productSegments[i].name;

            Transform tempSegmentLocked = Instantiate(segmentLockedPreFab, container.transform);
            tempSegmentLocked.localScale = Vector3.one;
            tempSegmentLocked.GetComponent<SegmentLockedItem>().infoText.text = "$" + Singleton<ValueLibrary>.Instance.mallLibrary.allCustomerValues[i].customerBuyCostBig.GetNumberString(false) + "<br><size=40>UNLOCK";
            tempSegmentLocked.GetComponent<SegmentLockedItem>().Init(i);
            // Matches the unlock rule in UpdatePopUp, where segment i needs i * 4 floors. For
            // example, segment 3 reads "Reach Floor #12 first."
            tempSegmentLocked.GetComponent<SegmentLockedItem>().reachText.text = "Reach Floor #" + i * 4 + " first.";
            tempSegmentItem.lockedItem = tempSegmentLocked.GetComponent<SegmentLockedItem>();

            for (int j = 0; j < Singleton<ContentManager>.Instance.productSegments[i].myProducts.Count; j++)
            {
                Transform tempProduct = Instantiate(productPreFab, container.transform);
                tempProduct.localScale = Vector3.one;
                tempProduct.GetComponent<ProductItem>().Init(i, j, this);
                tempProductItem.productItem = tempProduct.GetComponent<ProductItem>();
                // ProductItemStruct is a struct, so Add stores a copy. New combo lists are created
                // for each row before Add, so no two rows share a list.
                tempProductItem.comboItems = new List<ComboItem>();
                tempProductItem.comboHeadItems = new List<ComboHeadLineItem>();
                tempSegmentItem.productItems.Add(tempProductItem);

                Transform tempSpacer = Instantiate(spacerSmallPreFab, container.transform);

                tempSegmentItem.spacerItems.Add(tempSpacer);
            }

            segmentItems.Add(tempSegmentItem);

            Instantiate(spacerSmallPreFab, container.transform);
        }
    }

    public void Select(int pSegmentNumber, int pProductNumber)
    {
        // InitPopUp must have set the callback first, otherwise this call fails on a null
        // delegate.
        _selectAction(pSegmentNumber, pProductNumber);
    }
}

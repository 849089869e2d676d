/*
 * Displays the elevator's level, its round-trip duration and the cost of the next upgrade, and
 * redraws them whenever money changes while the popup is enabled. The caller passes a level-up
 * action into InitPopUp. LevelUp runs that action and then redraws, so the labels show the result
 * of the upgrade. Every value is read from FloorManager and ValueLibrary, and the popup keeps no
 * elevator state of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DarkTonic.MasterAudio;


public class PopUpElevator : Singleton<PopUpElevator>, IMultiLevel
{
  public MultiLevelContainer multiLevelContainer;

  public TextMeshProUGUI timeNumber;
  public TextMeshProUGUI levelText;
  public TextMeshProUGUI floorText;
  
  public TextMeshProUGUI optimalText;
  public TextMeshProUGUI levelUpAddText;
  
  private UnityAction _selectAction;
  
  public Image progressBar;
  public Image progressBarTotal;
  
  public Button levelButton;

  public GameObject buttonActive;
  public GameObject buttonDisabled;
   
  public TextMeshProUGUI buttonActiveText;
  public TextMeshProUGUI buttonDisabledText;
  
  public int multiAdd;

  public TextMeshProUGUI capacityText;
  public TextMeshProUGUI levelUpTimeAdd;
  public TextMeshProUGUI capacityNowText;
  public TextMeshProUGUI durationNowText;

  /// <summary>
  /// The pLevel argument is ignored. The interface call only triggers a redraw.
  /// </summary>
  public void SetMultiLevel(int pLevel)
  {
    OnMoneyUpdate();
  }
  
  /// <summary>
  /// Must be called before LevelUp, because that is where the upgrade action is stored. If it was
  /// never set, LevelUp only redraws.
  /// </summary>
  public void InitPopUp(UnityAction pAction)
  {
    _selectAction = pAction;
    OnMoneyUpdate();
    multiLevelContainer.SetVisible(false);
  }

  public void LevelUp()
  {
    if (_selectAction != null)
      _selectAction.Invoke();
    
    OnMoneyUpdate();
  }
  
  public void UpdateButtons()
  {
      capacityText.text = Singleton<FloorManager>.Instance.elevatorLevel+"x";
    
    if(Singleton<FloorManager>.Instance.elevatorLevel >= Singleton<FloorManager>.Instance.maxElevatorLevels)
    {
      levelText.text = "LEVEL MAX";
    }
    else
    {
      levelText.text = "LEVEL "+Singleton<FloorManager>.Instance.elevatorLevel;
    }
    //setting timebar
    float totalMax = Singleton<FloorManager>.Instance.elevatorAscentDurationStart + Singleton<FloorManager>.Instance.elevatorDescentDurationStart;
    totalMax = totalMax - (Singleton<FloorManager>.Instance.elevatorAscentDuration + Singleton<FloorManager>.Instance.elevatorDescentDuration);
    totalMax = totalMax/350f;
    progressBarTotal.fillAmount = totalMax;
    
    progressBar.fillAmount = 1 - totalMax;
    
    if (Singleton<FloorManager>.Instance.elevatorLevel < Singleton<FloorManager>.Instance.maxElevatorLevels)
    {
      int levelUp = Singleton<FloorManager>.Instance.elevatorLevel+1;
      
      if (levelUp > Singleton<FloorManager>.Instance.maxElevatorLevels)
      {
        levelUp = Singleton<FloorManager>.Instance.maxElevatorLevels;
      }
      
      // The "-Nms" preview is the sum of the ascent and descent savings from the current level to
      // the next level.
      int ascent = Singleton<ValueLibrary>.Instance.GetElevatorAscentDuration(levelUp);
      int ascentReduction = Singleton<FloorManager>.Instance.elevatorAscentDuration - ascent;
    
      int descent = Singleton<ValueLibrary>.Instance.GetElevatorDescentDuration(levelUp);
      int descentReduction = Singleton<FloorManager>.Instance.elevatorDescentDuration - descent;

      if (Singleton<FloorManager>.Instance.elevatorLevel > 350)
      {
        levelUpTimeAdd.text = "MAX";
      }
      else
      {
        levelUpTimeAdd.text = "-"+(ascentReduction+descentReduction)+"ms";
      }
      levelUpAddText.text = "+1";
    }
    else
    {
      levelUpAddText.text = "MAX";
      levelUpTimeAdd.text = "MAX";
    }

    // At max level both buttons are hidden. Below max, the active button shows only when current
    // money covers currentElevatorCost. Both buttons carry the same cost label.
    if(Singleton<FloorManager>.Instance.elevatorLevel >= Singleton<FloorManager>.Instance.maxElevatorLevels)
    {
      buttonActive.SetActive(false);
      buttonDisabled.SetActive(false);
    }
     else if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(Singleton<FloorManager>.Instance.currentElevatorCost) && Singleton<FloorManager>.Instance.elevatorLevel < Singleton<FloorManager>.Instance.maxElevatorLevels)
    {
      buttonActive.SetActive(true);
      buttonDisabled.SetActive(false);
    }
    else
    {
      buttonActive.SetActive(false);
      buttonDisabled.SetActive(true);
    }
    buttonActiveText.text = "<size=35><sprite=0>"+Singleton<FloorManager>.Instance.currentElevatorCost.GetNumberString(false)+"<size=45><br>LEVEL UP";
    buttonDisabledText.text = buttonActiveText.text;
    
    capacityNowText.text = Singleton<FloorManager>.Instance.elevatorLevel.ToString();
    // The shown duration assumes each level above 1 saves round(timereductionElevator*100) steps,
    // capped at 350. For example, 0.05 gives 5 per level, so level 11 saves 50 and level 80 would
    // save 395 but is capped at 350.
    int durationNow = Mathf.Min((Singleton<FloorManager>.Instance.elevatorLevel-1)*Mathf.RoundToInt((Singleton<ValueLibrary>.Instance.mallLibrary.timereductionElevator*100f)),350);
    durationNowText.text = ToolCollection.StepsToTime(Singleton<FloorManager>.Instance.elevatorAscentDurationStart+Singleton<FloorManager>.Instance.elevatorDescentDurationStart-durationNow,true);
    timeNumber.text = durationNowText.text;
    
  }
  
  /// <summary>
  /// Subscribing on enable and unsubscribing on disable means the static MoneyUpdated event only
  /// redraws the popup while it is active.
  /// </summary>
  void OnEnable()
  {
    FloorManager.MoneyUpdated += OnMoneyUpdate;
  }
  
  void OnDisable()
  {
    FloorManager.MoneyUpdated -= OnMoneyUpdate;
  }

  public void OnMoneyUpdate()
  {
   UpdateButtons();
  }
  
}

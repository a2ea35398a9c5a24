/*
 * Describes one store item as read from data, with derived accessors over the proporties
 * dictionary.
 */
using System;
using System.Collections.Generic;

using pumpkin.core.net;


[Serializable]
public class StoreItemEntryVO : ValueObject {

  public int id;
  public string name;
  public string itemClass;
  public string icon;
  public int purchaseCost;
  public int unlockLevel;
  public string monoBehaviour;
  public Dictionary<string,object> proporties;
  public float useDuration;
  public string activeSkinHead;
  public string activeSkinBody;
  public string iapPurchaseId;
  public bool isXmasUnlock;

  //dynamic

  public int count = 1;
  public int maxCount = 1;
  public string displayName = string.Empty;
  public string displayDesc = string.Empty;

  /// <summary>
  /// Returns the swf entry as text, or null when it is absent.
  /// </summary>
  public string swfUriProp {
    get {
      if (proporties != null && proporties.ContainsKey("swf")) {
        return ""+proporties["swf"];
      }
      return null;
    }
  }

  /// <summary>
  /// A body value of 1 maps to PART_BODY and any other value to PART_HEAD; a missing key or
  /// dictionary gives -1.
  /// </summary>
  public int partIdProp {
    get {
      if (proporties != null && proporties.ContainsKey("body")) {
        if(ValueObject.convertToInt(proporties["body"]) == 1)
          return PlayerProgressVO.PART_BODY;
        else
          return PlayerProgressVO.PART_HEAD;
      }
      return -1;
    }
  }


  public string SKUProp {
    get {
      return iapPurchaseId;
    }
  }

  public StoreItemEntryVO() {

  }

}

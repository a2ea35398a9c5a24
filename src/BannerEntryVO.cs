/*
 * Describes one promotional banner loaded from data and decides whether it may be shown. eval
 * first rejects a banner whose per-banner PlayerPrefs counter (key is the prefix plus id) is above
 * zero. It then requires every condition to pass, each being either an item-ownership check
 * against PlayerProgressVO or a comparison against the props dictionary. incPresentCount bumps
 * that counter after display, so the banner fails eval until clearPresentCount sets it back to
 * zero.
 */
using System;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.swf;
using pumpkin.core;
using pumpkin.core.utils;

using UnityEngine;

using pumpkin.core.net;

[Serializable]
public class BannerEntryVO : ValueObject {
  
  //members
  public string id;
  public string swfBannerUri;
  public string extActionUrl;
  public string intActionUrl;
  public bool internalResource;

  public List<BannerConditionVO> conditions=new List<BannerConditionVO>();
  
  
  //constructor
  public BannerEntryVO() {

  }

  public static string PREF_BANNER_PREFIX = "banerpresent_cnt_[v0]_";
  
  //methods
  public bool eval(Dictionary<string,object> props, PlayerProgressVO playerProgress, bool verbose=false) {

    int bannerCnt = PlayerPrefs.GetInt(PREF_BANNER_PREFIX + id, 0);
    if (bannerCnt > 0) {
      if (verbose) { Debug.Log("BannerTriggerConditionVO.eval[" + id + "] false, bannerCnt '"+bannerCnt+"' > 0"); }
      return false;
    }

    if (conditions == null || conditions.Count == 0) {
      Debug.LogWarning("BannerTriggerConditionVO.eval[" + id + "] has no conditions");
      return false;
    }

    for (int i = 0; i < conditions.Count; i++) {
      BannerConditionVO cond = conditions[i];

      if (cond == null) {
        Debug.LogWarning("BannerTriggerConditionVO.eval["+id+"] index "+i+" has null cond");
        return false;
      }
      if (string.IsNullOrEmpty(cond.p)) {
        Debug.LogWarning("BannerTriggerConditionVO.eval[" + id + "] index " + i + " has null cond prop name");
        return false;
      }

      if (cond.p == BannerConditionVO.SPECIAL_OWNS_ITEMS) {
        //special case SPECIAL_OWNS_ITEMS

        if (string.IsNullOrEmpty(cond.valStr)) {
          Debug.LogWarning("BannerTriggerConditionVO.eval[" + id + "] index " + i + " cond.valStr == null");
          return false;
        }

        // hasItem is true for an owned entry with a count above zero; OP_NOT inverts it, and any
        // other op means the item must be owned.
        Boolean playerOwnsItem = playerProgress.hasItem(cond.valStr);
        if (cond.op == BannerConditionVO.OP_NOT) {
          playerOwnsItem = !playerOwnsItem;
        }

        if (!playerOwnsItem) {
          if (verbose) { Debug.Log("BannerTriggerConditionVO.eval[" + id + "] index " + i + " [not op=" + (cond.op==BannerConditionVO.OP_NOT) + "] doesn't own item '" + cond.valStr + "'"); }
          return false;
        }

      } else {

        if (!props.ContainsKey(cond.p)) {
          Debug.LogWarning("BannerTriggerConditionVO.eval[" + id + "] index " + i + " prop '" + cond.p + "' doesnt exist in props");
          return false;
        }

        if (cond.op == BannerConditionVO.OP_EQ) {

          // Compares as text by concatenating onto an empty string, so an int 3 becomes "3" and
          // matches valStr "3", while a null prop becomes an empty string.
          string lVal = "" + props[cond.p];
          Boolean okCond = (cond.valStr == lVal);
          if (!okCond) {
            if (verbose) { Debug.Log("BannerTriggerConditionVO.eval[" + id + "] index " + i + " FAIL ! '" + cond.valStr + "' == '" + lVal + "'"); }
            return false;
          }

        } else if (cond.op == BannerConditionVO.OP_GR) {

          // Both sides go through ValueObject.convertToFloat; a prop of 130 against valStr "120"
          // checks 130 > 120 and passes.
          float lVal = ValueObject.convertToFloat(props[cond.p]);
          float cVal = ValueObject.convertToFloat(cond.valStr);

          Boolean okCond = (lVal > cVal);
          if (!okCond) {
            if (verbose) { Debug.Log("BannerTriggerConditionVO.eval[" + id + "] index " + i + " FAIL ! '" + lVal + "' > '" + cVal + "'"); }
            return false;
          }

        } else if (cond.op == BannerConditionVO.OP_NOT_EQ) {

          string lVal = "" + props[cond.p];
          if (cond.valStr == lVal) {
            if (verbose) { Debug.Log("BannerTriggerConditionVO.eval[" + id + "] index " + i + " FAIL ! '" + cond.valStr + "' != '" + lVal + "'"); }
            return false;
          }

        } else {
          // An unknown op only logs, and the loop continues, so this condition does not stop the
          // banner.
          Debug.LogWarning("BannerTriggerConditionVO.eval[" + id + "] index " + i + " unsuported op " + cond.op);
        }

      }



    }

    return true;
  }

  /// <summary>
  /// Read-modify-write of the same PlayerPrefs key eval checks; once this runs, the count is above
  /// zero and eval returns false.
  /// </summary>
  public void incPresentCount(){
    int bannerCnt = PlayerPrefs.GetInt(PREF_BANNER_PREFIX + id, 0);
    bannerCnt++;
    PlayerPrefs.SetInt(PREF_BANNER_PREFIX + id, bannerCnt);
  }

  public void clearPresentCount() {
    PlayerPrefs.SetInt(PREF_BANNER_PREFIX + id, 0);
  }


}

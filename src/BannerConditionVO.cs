/*
 * One banner condition, read by BannerEntryVO.eval: property name p, operator op and comparison
 * text valStr. OP_NOT is used only by the ownsItem check.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.core;
using pumpkin.core.utils;

using UnityEngine;

using pumpkin.core.net;

public class BannerConditionVO : ValueObject {

  public const string SPECIAL_OWNS_ITEMS = "ownsItem";

  public string p;
  public int op;
  public string valStr;

  public const int OP_EQ = 0;
  public const int OP_NOT_EQ = 1;
  public const int OP_GR = 2;
  public const int OP_NOT = -1;
}

/*
 * Reward data: a product id and a count that defaults to one.
 */
using System;

using pumpkin.core.net;


[Serializable]
public class RewardVO : ValueObject {

  public string productId;
  public int count = 1;

  public RewardVO() {

  }

}

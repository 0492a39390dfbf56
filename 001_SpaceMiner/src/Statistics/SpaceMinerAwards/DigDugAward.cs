/*
 * Award worth 3 that is fulfilled once the logged count of removed blocks reaches 10,000, and that
 * plays the HookInUse sound before the base grant runs.
 */
using SpaceMiner;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
  public class DigDugAward : XenominerAward
  {
    public DigDugAward()
    {
      this.AwardTitle = "IF YOU DIG THIS...";
      this.AwardDescription = "You have dug 10,000 blocks";
      this.AwardValue = 3;
    }

    public override bool CheckFulfilled()
    {
      return Logger.TotalBlocksRemoved >= 10000;
    }

    public override void GrantAward()
    {
      AudioManager.PlaySound(SoundType.HookInUse);
      base.GrantAward();
    }
  }
}

/*
 * An award worth 1, earned once the logger records 100 or more jumps.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards {
	public class BunnyAward : XenominerAward {

		public BunnyAward() {
			AwardTitle = "QUICK! LIKE A BUNNY!";
			AwardDescription = "Jump 100 times";
			AwardValue = 1;
		}

		public override bool CheckFulfilled() {
			return Logger.TimesJumped >= 100;
		}

	}
}

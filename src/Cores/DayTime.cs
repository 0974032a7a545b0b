namespace Cores
{
	public enum DayTime { Day, Night }
}

/// <summary>
/// One effect of the player's car in a battle, applied through its procedure. The percent is the
/// one the car effect panels show: from the effect's own attributes where it carries them, else
/// from the set effect table.
/// </summary>
public class MyCarEffect
{
	public CarEffect Effect;
	public float BaseValue;
	public bool HasBaseValue;

	private CarEffectProc.Proc proc;
	private float percent = float.NaN;

	public MyCarEffect(CarEffect effect, CarEffectProc.Proc proc)
	{
		Effect = effect;
		this.proc = proc;
	}

	public float Percent
	{
		get
		{
			if (float.IsNaN(percent))
			{
				percent = Effect.HasEAttr
					? CommonFunction.CalculatePerformance(Effect.EAttr)
					: (float)GameData.Instance.GetSetEffect(Effect.EId).CarEffectValue2;
			}
			return percent;
		}
	}

	public void Excute(ref float value)
	{
		proc(this, ref value);
	}
}

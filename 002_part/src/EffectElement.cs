/// <summary>
/// A tutorial element with an effect that plays once startEffect is called.
/// </summary>
public interface EffectElement
{
	void startEffect();
}

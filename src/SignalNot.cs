/*
 * Inverts a received signal: any value above 0 gives 0, anything else gives 1.
 */
using UnityEngine;


public class SignalNot : SignalSourceBase, ISignalTarget
{
	
	public void SignalValue(ISignalSource source)
	{
		Value = (source.Value > 0.0f) ? 0.0f : 1.0f;
	}
}

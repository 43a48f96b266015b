/*
 * Empty MonoBehaviour whose Main method does nothing.
 */
using UnityEngine;

[System.Serializable]
public class PaymentItemWithBonus : MonoBehaviour
{
	public void Main()
	{
	}
}

/*
 * Empty MonoBehaviour whose Main method does nothing.
 */
using UnityEngine;

[System.Serializable]
public class PaymentItemWithoutBonus : MonoBehaviour
{

	public void Main()
	{
	}
}

/*
 * Thin static wrappers over UnityNet requests for chest gambling, plus a check of whether a seed
 * shows an advanced game was played.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class GambleController  {
	public static void GetResultForSelectChest(int isAdvanced, int price, ICallable okFunc) {
		var args = new UnityScript.Lang.Array();
		args.Push(isAdvanced);
		args.Push(price);
		UnityNet.reqChooseMmbCard(args,okFunc,null);
	}
	public static bool CheckHasPlayedAdvanceGame(HashObject seed) {
		// A missing "hasAdvanced" entry means not played; any present value other than 2 counts as
		// played.
		return (object)seed["hasAdvanced"] != null ? !RuntimeServices.EqualityOperator(seed["hasAdvanced"].Value, 2) :false;
	}
	public static void GetAdvancedGambleInfo(ICallable okFunc, ICallable errorFunc) {
		UnityNet.GetAdvancedGambleInfo(okFunc,errorFunc);
	}
}

/*
 * Holds static shared state: the gmdata instance that other code reads through GD, plus server and
 * key settings.
 */
using UnityEngine;

static class s_data {

	public static gmdata GD;

	public static AndroidJavaClass jc;

	public static string host1 = "http://203.0.113.3/";


	public static byte mor_version_key =3;
	public static string key = "update3";

	public static string host1ip ="203.0.113.3";
}

/*
 * Keeps a player's rejoin state in PlayerPrefs through static get/set pairs, so it outlives
 * leaving the room or quitting the app. Vectors are stored as invariant-culture "x,y,z" text and
 * parsed back the same way. Props are saved as comma-separated records of four dash-separated
 * fields, which GetPlayerPropsList turns into ReConnProp objects. Getters on keys never written
 * return the PlayerPrefs defaults: 0, 0f or an empty string.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LiveStaticValue
{
		#region 道具

		public static List<PlayerProp> playerPropList;
		public static List<LiveWeaponBase> liveGunList;

		public static void SetPlayerProps(List<PlayerProp> playerPropList, List<LiveWeaponBase> liveGunList,
			LiveDefBase defBody, LiveDefBase defHead)
		{
				// Each record is viewId-id-amount-extra: plain props write 0 as view id and extra,
				// weapons write view id, weapon id, level and current bullets, armour writes view
				// id, def id, 0, 0; a prop p1 with count 2 gives "0-p1-2-0".
				string resultString = string.Empty;
				for (int i = 0; i < playerPropList.Count; i++) {
						resultString += "0-" + playerPropList[i].propId + "-" + playerPropList[i].count + "-"
						+ 0 + ",";
				}
				for (int i = 0; i < liveGunList.Count; i++) {
						Debug.Log(liveGunList[i].photonViewId);
						resultString += liveGunList[i].photonViewId + "-"
						+ liveGunList[i].weaponId + "-"
						+ liveGunList[i].weaponLevel + "-"
						+ liveGunList[i].bullteCountCurr + ",";
				}
				if (defBody != null) {
						resultString += defBody.photonViewId + "-" + defBody.defId + "-" + 0 + "-" + 0 + ",";
				}
				if (defHead != null) {
						resultString += defHead.photonViewId + "-" + defHead.defId + "-" + 0 + "-" + 0 + ",";
				}
				// Drops the trailing comma; an empty result stays empty, which GetPlayerPropsList
				// reads as null.
				if (resultString.Length > 1) {
						resultString = resultString.Remove(resultString.Length - 1);
				}
				PlayerPrefs.SetString("PropValue", resultString);
		}

		public static List<ReConnProp> GetPlayerPropsList()
		{
				List<ReConnProp> results = new List<ReConnProp>();
				string temp = PlayerPrefs.GetString("PropValue");
				// An empty string yields null rather than an empty list; "0-p1-2-0,12-w3-1-30"
				// yields two records.
				if (temp != string.Empty) {
						string[] prop = temp.Split(',');
						for (int i = 0; i < prop.Length; i++) {
								// The first, third and fourth fields go through int.Parse; the
								// second is kept as text.
								string[] s_prop = prop[i].Split('-');
								ReConnProp _prop = new ReConnProp(
										int.Parse(s_prop[0]),//photonViewid
										s_prop[1],//propId
										int.Parse(s_prop[2]),//count
										int.Parse(s_prop[3]));
								results.Add(_prop);
						}
						return results;
				} else {
						return null;
				}
		}

		#endregion

		public static void SetPlayerPosi(Vector3 value)
		{
				// Invariant float text, so no decimal comma clashes with the ',' separator on reading.
				string temp = value.x.ToString(CultureInfo.InvariantCulture) + "," + value.y.ToString(CultureInfo.InvariantCulture) + "," + value.z.ToString(CultureInfo.InvariantCulture);
				PlayerPrefs.SetString("PlayerPosi", temp);
		}

		public static Vector3 GetPlayerPosi()
		{
				// Expects the three-part text written by SetPlayerPosi; an unset key gives one
				// empty part, which float.Parse rejects.
				string temp = PlayerPrefs.GetString("PlayerPosi");
				string[] posi = temp.Split(',');
				Vector3 value = Vector3.zero;
				value.x = float.Parse(posi[0], CultureInfo.InvariantCulture);
				value.y = float.Parse(posi[1], CultureInfo.InvariantCulture);
				value.z = float.Parse(posi[2], CultureInfo.InvariantCulture);
				return value;
		}

		public static void SetPlayerRotation(Vector3 value)
		{
				string temp = value.x.ToString(CultureInfo.InvariantCulture) + "," + value.y.ToString(CultureInfo.InvariantCulture) + "," + value.z.ToString(CultureInfo.InvariantCulture);
				PlayerPrefs.SetString("PlayerRotation", temp);
		}

		public static Vector3 GetPlayerRotation()
		{
				string temp = PlayerPrefs.GetString("PlayerRotation");
				string[] posi = temp.Split(',');
				Vector3 value = Vector3.zero;
				value.x = float.Parse(posi[0], CultureInfo.InvariantCulture);
				value.y = float.Parse(posi[1], CultureInfo.InvariantCulture);
				value.z = float.Parse(posi[2], CultureInfo.InvariantCulture);
				return value;
		}

		public static void SetPlayerViewId(int value)
		{
				PlayerPrefs.SetInt("PlayerViewId", value);
		}

		public static int GetPlayerViewId()
		{
				// Returns 0 when no id was saved.
				return PlayerPrefs.GetInt("PlayerViewId");
		}

		public static void SetPlayerKillCount(int value)
		{
				PlayerPrefs.SetInt("PlayerKillCount", value);
		}

		public static int GetPlayerKillCount()
		{
				return PlayerPrefs.GetInt("PlayerKillCount");
		}


		public static void SetPlayerCurrentWeapon(string value)
		{
				PlayerPrefs.SetString("PlayerCurrentWeapon", value);
		}

		public static string GetPlayerCurrentWeapon()
		{
				return PlayerPrefs.GetString("PlayerCurrentWeapon");
		}

		public static void SetRoomName(string value)
		{
				PlayerPrefs.SetString("roomName", value);
		}

		public static string GetRoomName()
		{
				return PlayerPrefs.GetString("roomName");
		}

		public static void SetClientReconnectAndRejoin(bool value)
		{
				if (value) {
						PlayerPrefs.SetInt("reconn", 1);
				} else {
						PlayerPrefs.SetInt("reconn", 0);
				}
		}

		public static bool GetClientReconnectAndRejoin()
		{
				// Only 1 counts as true; an unset key reads 0, so a first launch takes the normal
				// spawn path.
				int temp = PlayerPrefs.GetInt("reconn");
				if (temp == 1) {
						return true;
				}
				return false;
		}


		public static void SetHeath(float value)
		{
				PlayerPrefs.SetFloat("Heath", value);
		}

		public static float GetHeath()
		{
				return PlayerPrefs.GetFloat("Heath");
		}

		public static void SetStrength(float value)
		{
				PlayerPrefs.SetFloat("Strength", value);
		}

		public static float GetStrength()
		{
				return PlayerPrefs.GetFloat("Strength");
		}


		public static void SetDisconnTime(string value)
		{
				PlayerPrefs.SetString("DisconnTime", value);
		}

		public static string GetDisconnTime()
		{
				return PlayerPrefs.GetString("DisconnTime");
		}
}

#region 重连道具类



/// <summary>
/// One decoded prop record; plain props carry 0 as view id and extra value, weapons carry their
/// bullet count in otherValue.
/// </summary>
public class ReConnProp
{
		public int photonViewid;
		public string propId;
		public int count;
		public int otherValue;
		public ReConnProp(int photonViewid, string propId, int count, int otherValue)
		{
				this.photonViewid = photonViewid;
				this.propId = propId;
				this.count = count;
				this.otherValue = otherValue;
		}
}

#endregion

/*
 * Fills a console_info record, held in the base class's elements dictionary, with a report's type,
 * trace, scene, last log lines, a grouping code (bcode) and an ownership code (ocode). Add
 * computes both codes and returns the ocode. The other Add methods split long strings across
 * numbered columns of up to 7000 characters.
 */
using System;
using System.Text;
using UnityEngine;

namespace WelroRo
{
	public class TdElementConsole : TreasureDataElement
	{

		private readonly int mColumnMaxCharacter = 7000;

		public int BCode {get; set;}

		public TdElementConsole() : base("console_info")
		{
		}

		public long Add(string type, string stack_trace, string log, string condition, long time, long time_terminal)
		{
			elements["bcode"] = 0;
			elements["type"] = type;
			elements["stack_trace"] = stack_trace;
			 
			try{
				elements["scene"] = TdGameStatus.Instance.SceneName;
			}catch(System.Exception){
			}
			try{
				// A null trace throws here; the catch leaves bcode at 0.
				BCode = stack_trace.GetHashCode();
				elements["bcode"] = BCode;
			}catch(System.Exception){
			}

			try{
				if(log != null){
					// lastlog is the text after the second-to-last newline: "a\nb\n" gives "b\n".
					// A log with only one newline sets nothing. When bcode is still 0, lastlog
					// supplies it.
					int pos = log.LastIndexOf('\n');
					if(pos >= 0){
						int pos2 = log.LastIndexOf('\n', pos-1);
						if(pos2 > 0){
							string lastlog = log.Substring(pos2+1);
							elements["lastlog"] = lastlog;
							var bcd = (int)elements["bcode"];
							if(bcd == 0){
								BCode = lastlog.GetHashCode();
								elements["bcode"] = BCode;
							}
						}
					}
				}
			}catch(System.Exception){
			}

            long OCode = 0;
			try
			{
				long userid = TdGameStatus.Instance.UserId;
				long timeSmall = time;
				// The user id fills the upper 32 bits and the time's low 32 bits fill the rest;
				// user 5 at time 0x5F000000 gives 0x000000055F000000. If UserId throws, the ocode
				// is just the time bits.
				OCode = ((long)userid) << 32 | (timeSmall & 0xFFFFFFFF);
				elements ["ocode"] = OCode;
			}
			catch (System.Exception)
			{
				long timeSmall = time;
				OCode = timeSmall  & 0xFFFFFFFF;
				elements ["ocode"] = OCode;
			}

			return OCode;
		} // end de Add


		public int AddLog(long OCode, string log)
		{
			int numElement = AddStringToElement("log_", log);

			return numElement;
		} // end de AddLog


		// スクリーンショット追加
		public int AddSS(long OCode, string screenshot)
		{
			int numElement = AddStringToElement("ss_", screenshot);
			return numElement;
		} // end de AddSS


		public int AddBinary(byte [] bytedata)
		{
			string str = Convert.ToBase64String(bytedata);
			int numElement = AddStringToElement("bin_", str);
			return numElement;
		}

		/// <summary>
		/// Example: 15000 characters give log_0 and log_1 with 7000 each and log_2 with 1000, and
		/// the method returns 3. An empty string adds nothing; null throws.
		/// </summary>
		private int AddStringToElement(string key_head, string str)
		{
			int numElement = 0;
			char[] cArrIn = str.ToCharArray();
			StringBuilder strComisbuidler = new StringBuilder();
			int BeginPos = 0;
			int LengthPos = 0;

			int numLength = cArrIn.Length;

			while (numLength > 0)
			{
				if (numLength > mColumnMaxCharacter)
				{
					LengthPos = mColumnMaxCharacter;
					numLength -= mColumnMaxCharacter;
				}
				else
				{
					LengthPos = numLength;
					numLength = 0;
				} // end if

				strComisbuidler.Length = 0;
				strComisbuidler.Append(cArrIn, BeginPos, LengthPos);
				elements[key_head + numElement] = strComisbuidler.ToString();
				++numElement;

				BeginPos += LengthPos;

			} // end while

			return numElement;
		} // end AddStringToElement

	} // end class TdElementConsole

} // end namespace WelroRo

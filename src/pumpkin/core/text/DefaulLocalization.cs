/*
 * Looks up localized strings by id and fills in placeholders. A locale name selects a JSON
 * resource whose array of records with "id" and "txt" becomes the string table, and strings added
 * with addString take precedence over it. When a translated string contains '{', parseStringFormat
 * replaces each token with a value from the caller's dictionary or with the output of a registered
 * command such as plural or gr.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using pumpkin.core.serialization.json;
using pumpkin.core.resources;
using pumpkin.core.net;

namespace pumpkin.core.text
{
	public class DefaulLocalization : ILocalization
	{		
		public delegate string LocalisationExpressionCmd(ExpressionState currentState);
		/// <summary>
		/// Passed by value to each command; args holds the token parts with the command name at
		/// index 0, and it is the parser's working list, cleared right after the command returns.
		/// </summary>
		public struct ExpressionState
		{
			public List<string> args;
			public Dictionary<string,object> keyValues;
			public DefaulLocalization instance;
		}
		
		public bool errorOnMissingStringId = true;
		private string m_Locale;
		public string localResourceName;
		private Dictionary<string,string> m_StringList;

		public Dictionary<string,LocalisationExpressionCmd> m_Cmds;
		
		ExpressionState currentState;
		
		private IList jsonStringList;
		
		public DefaulLocalization ()
		{
         	m_StringList = new Dictionary<string, string>();
			m_Cmds = new Dictionary<string, LocalisationExpressionCmd>();
         	setLocale(Application.systemLanguage.ToString());
			
			registerDefaultCommands();
		}
		
		/// <summary>
		/// A null or empty locale loads nothing, so the tables stay empty until setLocale is
		/// called.
		/// </summary>
		public DefaulLocalization (string locale)
		{
         	m_StringList = new Dictionary<string, string>();
			m_Cmds = new Dictionary<string, LocalisationExpressionCmd>();
         	if(!string.IsNullOrEmpty(locale))
			{
         		setLocale(locale);
			}
			
			registerDefaultCommands();
		}
		
		public void registerCommand(string name, LocalisationExpressionCmd cmd)
		{
			m_Cmds[name] = cmd;
		}
		
		public virtual void registerDefaultCommands ()
		{
			
			m_Cmds["plural"] = cmd_plural;
			m_Cmds["gr"] = cmd_gr;
		}
		
		/// <summary>
		/// Token form {plural(ID_X,key)}: args[1] is the string id and args[2] names the dictionary
		/// entry holding the count, with a missing entry counting as 0. Fewer than three args yield
		/// an empty string.
		/// </summary>
		protected string cmd_plural (ExpressionState currentState)
		{
			
			if(currentState.args.Count < 3)
			{
				return string.Empty;
			}
			
			string singleString = currentState.args[1];
			
			string keyName = currentState.args[2];
			
			int plural = 0;
			if(currentState.keyValues != null && currentState.keyValues.ContainsKey(keyName))
			{
				plural = ValueObject.convertToInt(currentState.keyValues[keyName]);
			}
			
			return currentState.instance.plural(singleString,plural);
		}

		
		/// <summary>
		/// Token form {gr(ID_X,key,limit)}: translates args[1] only if the value under args[2] is
		/// strictly greater than args[3], otherwise outputs nothing; with key=5 and limit 5 the
		/// result is empty.
		/// </summary>
		protected string cmd_gr (ExpressionState currentState)
		{
			
			if(currentState.args.Count < 4)
			{
				return string.Empty;
			}
			
			string singleString = currentState.args[1];
			
			string keyName = currentState.args[2];
			
			float threshold = ValueObject.convertToFloat(currentState.args[3]);
			
			float condittionVal = 0;
			if(currentState.keyValues != null && currentState.keyValues.ContainsKey(keyName))
			{
				condittionVal = ValueObject.convertToFloat (currentState.keyValues[keyName]);
			}

			
			if(condittionVal > threshold)
			{
				return translate (singleString,currentState.keyValues);
			}
			
			return string.Empty;
		}
		
		public bool setLocale(string name)
		{
			m_Locale = name;
			
			loadFromResource(name);
			
			return m_Locale == name;
		}
		
		public string getLocale()
		{
			return m_Locale;
		}
		
		/// <summary>
		/// Picks one ';'-separated form by a 1-based count: for "apple;apples", 1 gives "apple" and
		/// 2 gives "apples", while 0, negatives or counts past the end give the last form. A string
		/// without ';' is returned whole, and an unknown id returns the id.
		/// </summary>
		public string plural (string stringId,int num)
		{
		
			num = num - 1;
			string str = getString(stringId);
			if(str == null)
			{
				return stringId;
			}
			
			if(str.Contains(";"))
			{
				string[] split = str.Split(';');
				
				if(num >=0 && num <= split.Length-1)
				{
					
					return split[num];
				}
				
				return split[split.Length-1];
			}
			
			
			return str;
		}
		
		/// <summary>
		/// Copies the attributes into a dictionary so both overloads share one formatting path.
		/// </summary>
		public string translate(string stringId, ValueObject keyValues)
		{
			Dictionary<string,object> objHash = new Dictionary<string, object>();
			string[] names = keyValues.getAttributeNames();
			foreach(string aname in names)
			{
				objHash[aname] = keyValues.getAttribute(aname);
			}
			
			return translate(stringId,objHash);
		}
		
		public string translate(string stringId, Dictionary<string,object> keyValues)
		{
			// An id with no entry is used as the text itself, so untranslated ids still display.
			string xStr = getString(stringId,stringId);
			
			if(xStr.Contains("{"))
			{
				return parseStringFormat(xStr,keyValues);
			}
			
			return xStr;
		}

		/// <summary>
		/// Single pass over the text: outside a token characters are copied, and an unescaped '{'
		/// opens one. Inside, '(' marks a command call, and ',', '|', ')' or '=' start a new part,
		/// so {plural(ID_A,n)} yields the parts plural, ID_A and n, plus a trailing empty part from
		/// ')'. On '}' a registered command runs; otherwise parts[0] is looked up in keyValues, and
		/// unknown keys produce nothing.
		/// </summary>
		public string parseStringFormat(string val, Dictionary<string,object> keyValues)
		{
			bool tokenOpen = false;
			char lastChar = default(char);
			
			
			string outputString = string.Empty;
			
			bool isExpression = false;
			bool openLiteral = false; 
			
			List<string> expression = new List<string>();
			
			for (int i = 0; i < val.Length; i++)
			{
				char c = val[i];
				
				// A character right after a backslash is copied even if it is '{', so "\{" prints
				// both characters without opening a token.
				if(!tokenOpen && lastChar != '\\')
				{
					if(c == '{')
					{
						tokenOpen = true;
					}
					else
					{
						outputString += c;
					}
					
				}
				else if(tokenOpen)
				{
					
					// Inside quotes every character, including ',' and '}', goes into the current
					// part until an unescaped closing quote, and an empty literal still creates a
					// part.
					if(openLiteral)
					{
						if(c == '\'' && lastChar != '\\')
						{
							openLiteral = false;
							
							if(expression.Count == 0)
							{
								expression.Add(string.Empty);
							}
						}else{
							if(expression.Count == 0)
							{
								expression.Add(string.Empty);
							}
							expression[expression.Count-1]+= c;
						}
					}
					else if(c == '}' && lastChar != '\\' && !openLiteral)
					{
						if(expression.Count > 0)
						{
							currentState.args = expression;
							currentState.keyValues = keyValues;
							currentState.instance = this;
							
							
							// A plain {name} never runs a command, even if name is registered,
							// because only '(' sets isExpression.
							if(isExpression && m_Cmds.ContainsKey(expression[0]))
							{
								LocalisationExpressionCmd cmd = m_Cmds[expression[0]];
								
								outputString += cmd(currentState);
							}
							else
							{
								if(keyValues != null && keyValues.ContainsKey(expression[0]))
								{
									outputString += ""+keyValues[expression[0]];
								}
							}
						}
						
						// close token reset
						tokenOpen = false;
						isExpression = false;
						// This also empties the list a command just received as args, so commands
						// must not hold on to it.
						expression.Clear ();
						
						openLiteral = false;
					}
					else if(c == '|' || c =='(' || c == ')' || c =='=' || c == ','|| c == '\'')
					{
						
						if(c == '(')
						{
							isExpression = true;
							expression.Add (string.Empty);
						}else if(c == '\'')
						{
							openLiteral = true;
						
						}else
						{
							expression.Add (string.Empty);
						}
					}
					else
					{
						if(expression.Count == 0)
						{
							expression.Add (string.Empty);
						}
						expression[expression.Count-1]+= c;
					}
					
				}
				else
				{
					outputString+= c;
				}
				
				lastChar = c;
			}
			
			// A token still open at the end of the text is dropped from the output.
			return outputString;
		}

		/// <summary>
		/// Tries the name as a resource path, then resourcePrefix+name+resourceFileExt, then that
		/// pattern for defaultLocale; "fr" tries "fr", "localization/lang_fr.json", then
		/// "localization/lang_en.json". The loaded path's extension picks the parser, so a hit on a
		/// name without .xml or .json logs an error and returns false.
		/// </summary>
		public bool loadFromResource(string name)
		{
			string resource = name;
			
			string text = CoreResources.Load(resource, typeof(string)) as string;
			
			if(text == null)
			{
				resource = Localization.resourcePrefix+name+Localization.resourceFileExt;
				text = CoreResources.Load(resource, typeof(string)) as string;
			}
			
			if(text == null)
			{
				name = Localization.defaultLocale;
				resource = Localization.resourcePrefix+name+Localization.resourceFileExt;
				text = CoreResources.Load(resource, typeof(string)) as string;
			
					
				if(text == null)
				{
					return false;
				}
			}
			
			localResourceName = resource;
			if(resource.ToLower().EndsWith(".xml"))
			{
				return parseXml(text,name);
			}
			else if(resource.ToLower().EndsWith(".json"))
			{
				return parseJson(text,name);
			}
			
			Debug.LogError("Failed to load localization resource '"+name+"'");
			
			return false;
		}
				
		public bool parseXml(string xml, string srcName)
		{
			return false;
		}
		

		/// <summary>
		/// Expects a JSON array of records with "id" and "txt". Without merge the array replaces
		/// the current table; with merge only the "txt" of records whose id already exists is
		/// overwritten, and new ids are not added.
		/// </summary>
		public bool parseJson(string jsonStr, string srcName, bool merge = false)
		{
			
			IList jsonResult = (IList)JSON.decode(jsonStr, true);
			
			
			// append to existing
			if(merge)
			{
				if(jsonResult != null)
				{
					for (int i = 0; i < jsonResult.Count; i++)
				    {
						object row = jsonResult[i];
						if (row is Dictionary<string,object>) // record is a table row
						{
							Dictionary<string,object> record = (Dictionary<string,object>)row;
							
							if(record.ContainsKey("id"))
							{
								string newId = record["id"].ToString();
								
								for (int j = 0; j < jsonStringList.Count; j++)
							    {
									object origRow = jsonStringList[j];
									if (origRow is Dictionary<string,object>) // record is a table row
									{
										
										Dictionary<string,object> origRecord = (Dictionary<string,object>)origRow;
										
										if(origRecord.ContainsKey("id"))
										{
											string oldId = origRecord["id"].ToString();
											
											if(oldId == newId)
											{
												origRecord["txt"] = record["txt"].ToString();
											}
										
										}
									}
								}
							}
						}
					}
					
				}
				return false;
			}
			
			jsonStringList = jsonResult;
			return false;
		}
		
		/// <summary>
		/// Ids lacking Localization.prefix come back unchanged rather than as defaultString, so
		/// "Hello" gives "Hello". Prefixed ids are looked up in the addString table first, then in
		/// the JSON records, where the first matching id that has a "txt" wins.
		/// </summary>
		public string getString(string name, string defaultString = null)
		{
			if(name == null) return defaultString;
			if(Localization.prefix != null && !name.StartsWith(Localization.prefix))
			{
				return name;
			}
			
			if(m_StringList.ContainsKey(name))
			{
				return m_StringList[name];
			}
			
			if(jsonStringList != null)
			{
				for (int i = 0; i < jsonStringList.Count; i++)
			    {
					object row = jsonStringList[i];
					if (row is Dictionary<string,object>) // record is a table row
					{
						Dictionary<string,object> record = (Dictionary<string,object>)row;
						
						if(record.ContainsKey("id"))
						{
							string id = record["id"].ToString();
							if(id == name && record.ContainsKey("txt"))
							{
								return record["txt"].ToString();
							}
						}
					}
				}
			}
			
			return defaultString;
		}
		
		public void addString(string name,string val)
		{
			m_StringList[name] = val;
		}
		
		
		
	}
}

/*
 * Loads a byte blob of names and hands out random names per prefab. The blob is a run of records:
 * a comma, one character-id byte, then the name's bytes up to the next comma. randNameForCharId
 * scans it for one id, and genNamesForPrefab chains those scans to fill per-prefab queues held in
 * the static dictionaries. reloadNames must run before registerPrefab, which fills each queue at
 * once. randCivNameForCivilian then pops names from the front of a queue, refills a few when it is
 * empty, or falls back to fixed default lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NameDatabase : CoreComponentBehaviour 
{
	
	/// <summary>
	/// genNamesForPrefab stops appending once a queue is over this size; registerPrefab asks for
	/// this many names per prefab.
	/// </summary>
	public static int MAX_NAMES = 128; // do not cache more than this
	public static NameDatabase instance;
	/// <summary>
	/// Whole names blob. When loading fails it is a one-byte array, on which every scan finds no
	/// record.
	/// </summary>
	public byte[] nameRawData; 
	
	// ======================================= cache
	public static Dictionary<string,int> g_PrefabCharIdMap = new Dictionary<string,int>(); 
	/// <summary>
	/// Queue of pre-drawn names per prefab, reset by registerPrefab and consumed from the front by
	/// randCivNameForCivilian.
	/// </summary>
	public static Dictionary<string,List<string>> g_nameCache = new Dictionary<string,List<string>>(); 
	
	public override IEnumerator OnComponentStart () {
	
		instance = this;
	
		// Must come before registration, because registerPrefab reads the blob straight away to
		// fill each queue.
		reloadNames();
		
		registerPrefab( GameConstants.CIV_CHARID_1, new string[] { "civi_1" } );	
		registerPrefab( GameConstants.CIV_CHARID_2, new string[] { "civi_2" } );	
		registerPrefab( GameConstants.CIV_CHARID_3, new string[] { "civi_3" } );	
		registerPrefab( GameConstants.CIV_CHARID_4, new string[] { "civi_4" } );	
		registerPrefab( GameConstants.CIV_CHARID_5, new string[] { "civi_5" } );	
		registerPrefab( GameConstants.CIV_CHARID_6, new string[] { "civi_6" } );	
		registerPrefab( GameConstants.CIV_CHARID_7, new string[] { "civi_7" } );	
		registerPrefab( GameConstants.CIV_CHARID_8, new string[] { "civi_8" } );	
		registerPrefab( GameConstants.CIV_CHARID_9, new string[] { "civi_9" } );	
		registerPrefab( GameConstants.CIV_CHARID_10, new string[] { "civi_10" } );	
		registerPrefab( GameConstants.CIV_CHARID_11, new string[] { "chicken_normal" } );	
		registerPrefab( GameConstants.CIV_CHARID_12, new string[] { "soldier_1" } );	
		
		// now call all civ initializers
		if (GameDirector.instance) {
			// Civilians already held by the director are initialised only after every queue has
			// been filled.
			for ( int i = 0; i < GameDirector.instance.civilians.Count; i++ ) {
				GameDirector.instance.civilians[i].deferredInitName(); // usually called after added to scene 
			}
		}
		yield break;
	}
	
	public void reloadNames() {
		byte[] nameFileRawData = (byte[])pumpkin.core.resources.CoreResources.Load( "dynamicData/names.data", typeof( byte[] ) );
		
		if (nameFileRawData == null) {
			Debug.LogError("null names in db");
		}
		// A one-byte array is kept on failure so later scans still index a real array and simply
		// find nothing.
		nameRawData = (nameFileRawData == null) ? new byte[1] : nameFileRawData;
	}
	
	
	/// <summary>
	/// Logs records in file order, 17 per batch, each batch resuming at the position getNames
	/// returned; it stops at the first short batch. A null filter logs everything. Otherwise only
	/// listed ids are logged, so a call with no arguments (an empty params array) logs nothing.
	/// </summary>
	public void dumpAllNames( params int[] charIdFilter ) {
	
		int lastReadPos = 9;
		while( true ) {
		
			// request a batch
			var streamCount = 17;
			List<string> rlist = new List<string>(); 
			List<int> iids = new List<int>(); 
			lastReadPos = instance.getNames( lastReadPos, streamCount, rlist, iids );
			for ( int i = 0; i < rlist.Count; i++ ) {
				if (charIdFilter != null) {
					if (System.Array.IndexOf(charIdFilter,iids[i]) == -1) {
						continue;
					}
				}
			
				Debug.Log( "'" + rlist[i] + "' [" + iids[i] + "]" );
			}
			
			if ( rlist.Count < streamCount )  {
				break;
			}
			
		}
	}
	
	public void dumpCached() {
		foreach ( var pn in g_nameCache.Keys ) {
			var namesForPrefab = g_nameCache[pn];
			Debug.Log( "Prefab '" + pn + "'" );
			for ( int i = 0; i < namesForPrefab.Count; i++ ) {
				Debug.Log( "  '" + namesForPrefab[ i] + "'" );
			}
		}
	}
	
	/// <summary>
	/// Copies the UTF-16 code units byte for byte in the platform's byte order, two bytes per char,
	/// so "ab" gives 4 bytes.
	/// </summary>
	static byte[] getBytes(string str) {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }
	
	/// <summary>
	/// Files each name under charId, empties its queue and draws up to MAX_NAMES names for it;
	/// registering a name again discards what was queued.
	/// </summary>
	public void registerPrefab( int charId, string[] prefabNames ) {
        for ( int i = 0; i < prefabNames.Length; i++ ) {
        	var prefabName = prefabNames[i];
		    g_PrefabCharIdMap[ prefabName ] = charId;
		    g_nameCache[ prefabName ] = new List<string>();
		    genNamesForPrefab( MAX_NAMES, prefabName );
        }
	}

	
	/// <summary>
	/// Null when civ tests false. Prefabs that were never registered get a default by npc type. An
	/// empty queue is refilled with lazyNameGenPerCall names first, and the default is used only if
	/// that still yields none.
	/// </summary>
	public string randCivNameForCivilian( CivilianNPC civ ) {
		if ( !civ ) {
			return null;
		}
		
		string prefabName = civ.civId;
		
		if ( !g_PrefabCharIdMap.ContainsKey( prefabName ) ) {
			return defaultNameForCiv( civ.npcType );
		}
		
		List< string > nameCache = g_nameCache[ prefabName ];
		if (nameCache.Count <= 0) {
			genNamesForPrefab( lazyNameGenPerCall, prefabName  );
			if ( nameCache.Count <= 0 ) {
				return defaultNameForCiv( civ.npcType );
			}
		}
		
		
		
		var name = nameCache[ 0 ];
		nameCache.RemoveAt( 0 ); // always remove from front 
		return name;
		
	}
	
	/// <summary>
	/// The first draw starts at a random offset, and each later one resumes at the id byte of the
	/// previous hit. A batch is therefore a run of consecutive matching records that wraps to the
	/// start, so names repeat when fewer matching records exist than cnt. Returns how many names
	/// were appended. The dictionary lookups throw for an unregistered prefab.
	/// </summary>
	public int genNamesForPrefab( int cnt, string prefabName ) {
	
		var charId = NameDatabase.g_PrefabCharIdMap[ prefabName ];
		var nameCache = NameDatabase.g_nameCache[ prefabName ];
		
		
		var totalGen = 0;
		int lastReadPos = -1;
		for ( int i = 0; i < cnt; i++ ) {
			// request batch of 1
			var rname = randNameForCharId( charId, lastReadPos );
			
		
			if ( string.IsNullOrEmpty( rname ) ) {
				continue;
			}
			
			if ( nameCache.Count > MAX_NAMES ) {
				break;
			}
			
			nameCache.Add( rname );
			totalGen++;
			// Must be read right after the call above, before another randNameForCharId call
			// overwrites it.
			lastReadPos = last_randNameForCharId_pos;
		}
		return totalGen;
	}
	
	/// <summary>
	/// Random.Range with ints excludes its upper bound, so every index is valid; types without a
	/// list get a fixed name.
	/// </summary>
	public string defaultNameForCiv( CivilianNPC.NpcType npcType  ) {
	
		string result;
		
		if ( npcType == CivilianNPC.NpcType.Male ) {
			result = GameConstants.NPC_CIVILIAN_NAMES_MALE[ Random.Range( 0, GameConstants.NPC_CIVILIAN_NAMES_MALE.Length ) ];
		}
		else if ( npcType == CivilianNPC.NpcType.Female ) {
			result = GameConstants.NPC_CIVILIAN_NAMES_FEMALE[ Random.Range( 0, GameConstants.NPC_CIVILIAN_NAMES_FEMALE.Length ) ];
		}
		else if ( npcType == CivilianNPC.NpcType.Chicken ) {
			result = GameConstants.NPC_CIVILIAN_NAMES_CHICKEN[ Random.Range( 0, GameConstants.NPC_CIVILIAN_NAMES_CHICKEN.Length ) ];
		}
		else {
			result = "Dave";
		}
		
		return result;
	}
	
	/// <summary>
	/// Offset of the id byte of the last match returned; genNamesForPrefab feeds it back as the
	/// next start.
	/// </summary>
	int last_randNameForCharId_pos = -1; 
	public int lazyNameGenPerCall = 4;
	
	/// <summary>
	/// Negative randSeek means a random start in [1, length). The scan runs forward to a comma
	/// whose next byte equals matchCharId and returns up to 127 following bytes, each cast to a
	/// char, stopping at the next comma. Ids above 255 can never match one byte. Running off the
	/// end restarts at 0 and counts a try; after two tries it returns null. Example:
	/// ',',5,'A','n','n',',',5,'B','o','b',',' from 6 reaches the comma at 10, wraps, and returns
	/// "Ann", recording 1.
	/// </summary>
	public string randNameForCharId( int matchCharId, int randSeek = -1  ) {
		
        var splitName = ",".ToCharArray()[0];
        var lastIdField = 1;
        var streamSize = nameRawData.Length;
        if (randSeek < 0) {
        	randSeek = Random.Range( lastIdField, nameRawData.Length );
        }
        
        var tries = 0; // this way, we stay within a loop, but never keep that rand seek value 
        while ( tries < 2 ) {
        
	        if (randSeek >= streamSize) {
	            randSeek = 0;
	            tries++;
	        } else if (nameRawData[randSeek] == splitName) {
	            randSeek++;
	            if (randSeek >= streamSize) {
	                randSeek = 0;
	                tries++;
	                continue;
	            }
	            var charId = nameRawData[randSeek] ;
	            if (charId == matchCharId) {
	                string idName = "";
	                for (int i = randSeek + 1; i < randSeek + 128; i++)
	                {
	                    // A name that reaches the end without a closing comma is dropped, so the
	                    // final record needs a trailing comma to be found.
	                    if (i >= streamSize) {
	                        idName = null;
	                        break;
	                    }
	                    if (nameRawData[i] == splitName) {
	                        break;
	                    }
	                    idName += (char)nameRawData[i];
	                }
	
	                if (idName == null) {
	                    randSeek = 0;
	                    tries ++;
	                    continue;
	                }
	                
	                last_randNameForCharId_pos = randSeek;
	                return idName;
	            }
	        } else {
	            randSeek++;
	            if (randSeek >= nameRawData.Length) {
	                randSeek = 0;
	                tries++;
	            }
	        }
        
	
        }
        
        return null;
	   
	}
	
	/// <summary>
	/// Reads records in file order from just after lastReadPos, whatever their id, until cnt are
	/// collected or the stream ends; there is no wrapping. Returns the last id byte's offset, or
	/// where reading stopped, for the next call.
	/// </summary>
	public int getNames(int lastReadPos, int cnt, List<string> result , List<int> charIds) {
        var splitName = ",".ToCharArray()[0] ;
        var lastIdField = 1;
        var streamSize = nameRawData.Length;
        
        
        var tries = 0; // this way, we stay within a loop, but never keep that rand seek value 
        var seekP = lastReadPos;
        while( tries < 2 ) {
        	seekP++;
	        if (seekP >= streamSize) {
	            tries++;
	            break;
	        }
	        
	        if (nameRawData[seekP] == splitName) {
	            seekP++;
	            if (seekP >= streamSize) {
	                tries++;
	                break;
	            }
	            var charId = nameRawData[seekP] ;
	                string idName = "";
	                for (int i = seekP + 1; i < seekP + 128; i++)
	                {
	                    if (i >= streamSize) {
	                        idName = null;
	                        break;
	                    }
	                    if (nameRawData[i] == splitName) {
	                        break;
	                    }
	                    idName += (char)nameRawData[i];
	                }
	
	                if (idName == null) {
	                    tries ++;
	                    break;
	                }
	                
	                result.Add( idName );
	                charIds.Add( charId );
	                if ( result.Count >= cnt ) {
	                	return seekP;
	                }
	        } 
        }
        
        return seekP;
	   
	}
}

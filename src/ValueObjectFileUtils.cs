/*
 * Saves a ValueObject to a file as JSON and loads one back. Loading returns the given default when
 * the file is missing, can't be read or parsed, decodes to null, or the new object fails validate.
 * Read and parse errors are logged as warnings, not thrown. The generic loader and the Type-based
 * loader follow the same steps.
 */
using UnityEngine;
using System;
using System.IO;
using pumpkin.core.serialization.json;
using pumpkin.core.net;

public class ValueObjectFileUtils
{

    public static void setPlayerFile(string filename, ValueObject vo)
    {
        // Overwrites the whole file with the encoded text; write errors are not caught here.
        string s = JSON.encode(vo);
        System.IO.File.WriteAllText(filename, s);

    }

    public static T getPlayerFile<T>(string filename, T defaultValue = null) where T : ValueObject
    {

        object jsonObj = null;
        T vo;

        if (!System.IO.File.Exists(filename))
        {
            return defaultValue;
        }

        string fileString;

        try
        {
            fileString = System.IO.File.ReadAllText(filename);
            jsonObj = JSON.decode(fileString, true);
        }
        catch (JSONParserException e)
        {
            Debug.LogWarning("getPlayerFile() JSON parse failed at index: " + e.errorIndex + ", json: " + e.json);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("getPlayerFile() exception: " + e);
        }

        if (jsonObj == null)
        {
            return defaultValue;
        }


        // Activator needs a public parameterless constructor on T. This call and copyFrom run
        // outside the try, so their exceptions reach the caller.
        vo = (T)Activator.CreateInstance(typeof(T));
        vo.copyFrom(jsonObj);

        if (!vo.validate())
        {
            return defaultValue;
        }

        return vo;
    }

    public static ValueObject getPlayerFile(string filename, ValueObject defaultValue, Type t)
    {

        object jsonObj = null;
        ValueObject vo;

        if (!System.IO.File.Exists(filename))
        {
            return defaultValue;
        }

        try
        {
            string s =	System.IO.File.ReadAllText(filename);
            jsonObj = JSON.decode(s, true);
            
        }
        catch (JSONParserException e)
        {
            Debug.LogWarning("getPlayerPrefs() JSON parse failed at index: " + e.errorIndex + ", json: " + e.json);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("getPlayerFile() exception: " + e);
        }

        if (jsonObj == null)
        {
            return defaultValue;
        }


        // The runtime type t must have a parameterless constructor and derive from ValueObject, or
        // the Activator call or the cast throws.
        vo = (ValueObject)Activator.CreateInstance(t);
        vo.copyFrom(jsonObj);

        if (!vo.validate())
        {
            return defaultValue;
        }

        return vo;
    }

}

/*
 * Draws immediate-mode GUI fields for the public fields of a ValueObject and writes edits back
 * through setAttribute. handleEditModelGUI lists the field names by reflection and passes each one
 * to handleGenericField, so these methods must run inside OnGUI.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using pumpkin.core.net;

public class ValueObjectModelGUIEditor {

    public List<string> changedFields;

    public bool handleGenericField(ValueObject vo, string fieldName)
    {
        // GetField finds only public fields, which matches what getAttributeNames lists; an
        // unknown name is logged and skipped.
        FieldInfo fieldInfo = vo.GetType().GetField(fieldName);

        if (fieldInfo == null)
        {
            Debug.LogWarning("handleGenericField() null field '" + fieldName + "' on object '" + vo + "'");
            return false;
        }

        // Only value types and strings get a text box; fields of any other type draw nothing.
        if (fieldInfo.FieldType.IsValueType
            || fieldInfo.FieldType == typeof(string))
        {

            GUILayout.BeginHorizontal();
            string attributeValueString = vo.getAttribute(fieldName) == null ? string.Empty : vo.getAttribute(fieldName).ToString();
            GUILayout.Label(fieldInfo.Name);
            string newValue = GUILayout.TextField(attributeValueString);

            // The new value is written back as a string, and only when the text differs, so an
            // untouched field is never reassigned.
            if (newValue != attributeValueString)
            {
                vo.setAttribute(fieldName, newValue);
            }

            GUILayout.EndHorizontal();
        }

        return false;
    }

	public void OnEditModelGUI(ValueObject vo)
	{
        changedFields = null;

        MethodInfo methodInfo = vo.GetType().GetMethod("OnEditModelGUI");

        if (methodInfo != null)
        {
        
        }

        if (changedFields != null)
        {
        }
	}

    public virtual bool handleEditModelGUI(ValueObject vo)
    {
        string[] attributeNames = getAttributeNames(vo.GetType());

        for (int i = 0; i < attributeNames.Length; i++)
        {
            if (string.IsNullOrEmpty(attributeNames[i])) continue;
            handleGenericField(vo, attributeNames[i]);
        }

        return false;
    }

    public static string[] getAttributeNames(System.Type t)
    {
        // Lists every public field name except _sourceCall, in the order reflection returns them.
        FieldInfo[] fsf = t.GetFields();
        List<string> names = new List<string>();

        foreach (FieldInfo f in fsf)
        {
            if (f.Name == "_sourceCall")
                continue;
            names.Add(f.Name);
        }

        return names.ToArray();
    }


    public static int intFieldWithSlider(string label, int v, int min = -1, int max = -1)
    {


        GUILayout.BeginHorizontal();
        GUILayout.Label(label);

        string s = GUILayout.TextField(v.ToString());
        int newV = v;
        // int.TryParse sets newV to 0 when the text is not a whole number, so typing "12a" returns
        // 0.
        if (int.TryParse(s, out newV))
        {

        }

        GUILayout.EndHorizontal();
        return newV;
    }

}

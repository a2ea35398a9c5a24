/*
 * Maps loosely typed data, such as dictionaries and lists, onto the public fields of a target
 * object through reflection, and also clones, compares and JSON-encodes such objects. Each
 * instance wraps a target: itself by default, or any object passed to the constructor. Every read
 * and write goes to that target's public fields. Incoming values pass through setAttribute, then
 * OnSetValueObjectProp, then _setAttribute, which picks a branch by field type, builds nested
 * instances through copyFrom and copyAttributes, and falls back to convertToTypeValue for scalars.
 * fromJson chains decoding, copyFrom and validate, and returns the caller's default when decoding
 * or validation fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Permissions;

using UnityEngine;

using pumpkin.core.serialization.json;

namespace pumpkin.core.net
{
	/// <summary>
	/// Subclasses declare public fields as their data schema. They need a public parameterless
	/// constructor, because clone, fromJson and the conversion helpers create them with
	/// Activator.CreateInstance.
	/// </summary>
	public class ValueObject
	{
		public delegate object ValueObjectConversionCallback(object objIn);
		
		/// <summary>
		/// Object whose public fields every instance method reads and writes. It is this when the
		/// parameterless constructor is used, or an outside object when the wrapping constructor is
		/// used; copyAttributes uses the wrapping form to set fields on destinations that are not
		/// ValueObjects.
		/// </summary>
		protected object m_Target;

		public ValueObject()
		{
			m_Target = this;
			// Called from the base constructor, so an override runs after the subclass's field
			// initializers but before the subclass constructor body.
			OnInitialiseTypeMap();
		}

		public ValueObject(object target)
		{
			m_Target = target;
			OnInitialiseTypeMap();
		}

		private static FieldInfo[] _GetFields(Type t)
		{
			// GetFields with no binding flags returns public instance and public static fields,
			// including consts, so each caller filters statics or literals itself.
			return t.GetFields();
		}

		// returns array of attribute (field) names
		public string[] getAttributeNames()
		{
			Type type = m_Target.GetType();
			
			//get the public fields for this type
     		FieldInfo[] fields = _GetFields(type);

     		List<string> names = new List<string>();

     		foreach (FieldInfo field in fields)
     		{
     			// Static fields are shared by all instances rather than held per object, so they
     			// are left out of the name list.
     			if (field.IsStatic || !field.IsPublic)
     			{
     				continue;
     			}

     			// A public field with this exact name is left out of the listing only;
     			// _setAttribute and copyAttributes still read and write it.
     			if (field.Name == "_sourceCall")
     			{
     				continue;
     			}

     			names.Add(field.Name);
     		}		

     		return names.ToArray();
		}

		/// <summary>
		/// Hook run by fromJson after the fields are filled; returning false makes fromJson discard
		/// the new object and return its default.
		/// </summary>
		public virtual bool validate()
		{
			return true;
		}

		private static void SetFieldValue(FieldInfo f, object obj, object val)
		{
			try
			{
				// FieldInfo.SetValue throws ArgumentException when the value cannot be stored in
				// the field's type. That case is logged and the field keeps its old value; other
				// exception types propagate to the caller.
				f.SetValue(obj, val);
			}
			catch (ArgumentException ex)
			{
				Debug.LogError("ValueObject.SetFieldValue( " + f.Name + ", " + obj + ", " + val + ") failed with exception" + ex);
			}			
		}

		// --------------------------------
		// augmentable for use in subclasess
		
		// call after object has been created. places custom type converters into the target object type maps
		public virtual void OnInitialiseTypeMap()
		{
			
		}

		/// <summary>
		/// Override to intercept each incoming field assignment. The default writes through
		/// _setAttribute; copyAttributes ignores the returned flag.
		/// </summary>
		public virtual bool OnSetValueObjectProp(string name, object objectValue)
		{
			return _setAttribute(name, objectValue);
		}

		// implementation to allow subclasses to access _setAttribute
		public bool setAttribute(string name, object objectValue)
		{
			// copyAttributes sends every dictionary key through this call, so an override of
			// OnSetValueObjectProp sees every field that arrives from decoded data.
			return OnSetValueObjectProp(name, objectValue);
		}
		
		/// <summary>
		/// Uses the same type dispatch as _setAttribute but returns the converted value instead of
		/// storing it. Null or mismatched input mostly yields null rather than throwing.
		/// </summary>
		public static object convertTargetAttribute(object objectValue, Type targetType)
		{
			// subclass
			if (targetType.BaseType == typeof(ValueObject) || (targetType.BaseType != null && targetType.BaseType.BaseType == typeof(ValueObject)))
			{
				if (objectValue == null)
				{
					return null;
				}

				ValueObject newElementObject = (ValueObject) Activator.CreateInstance(targetType);
				// copyFrom fills the fresh instance: dictionary input goes key by key through
				// setAttribute, and any other object is copied field by field by name.
				newElementObject.copyFrom(objectValue);

				return newElementObject;
			}			
			else if (targetType.IsArray)
			{
				// target is an array

				Array arrayValue = null;

				// Input that is neither an Array nor an IList becomes null, not an empty array.
				if (objectValue == null || (!(objectValue is Array) && !(objectValue is IList)))
				{
					return null;	
				}

				IList newArray = (IList) objectValue;

				// match last
				if (arrayValue == null || arrayValue.Length != newArray.Count)
				{
					// Allocates an array of the element type with the input's length; for example,
					// a three-item list converted to int[] gives int[3].
					arrayValue = Array.CreateInstance(targetType.GetElementType(), newArray.Count);
				}

				// IsSubclassOf matches ValueObject descendants at any depth, unlike the BaseType
				// checks used elsewhere.
				if (targetType.GetElementType().IsSubclassOf(typeof(ValueObject))) // is array of objects
				{
					for (int j = 0; j < newArray.Count; j++)
					{
						Type elementType = targetType.GetElementType();
						ValueObject newElementObject = (ValueObject) Activator.CreateInstance(elementType);

						// A null source element leaves the new element with default field values,
						// because copyAttributes returns early on null.
						copyAttributes(newArray[j], newElementObject);

						arrayValue.SetValue(newElementObject, j);
					}
				}
				else
				{
					for (int j = 0; j < arrayValue.Length; j++)
					{
						// Scalar elements are converted one by one; for example, a list [1.5, "2"]
						// converted to int[] gives [1, 2].
						object val = convertToTypeValue(targetType.GetElementType(), newArray[j]);
	                	arrayValue.SetValue(val, j);
					}
				}

				return arrayValue;
			}
			// destination type is a dictionary TYPEOF_IDICTIONARY, intentionally not converting to .IsSubclassOf
			else if (targetType.Name.IndexOf("Dictionary") != -1)
			{	
				Type[] genTypeArgs = targetType.GetGenericArguments();
				Type valType = null;
				// The value type is the second generic argument. Non-generic dictionaries have
				// none, so their values are copied as they are.
				if (genTypeArgs.Length >= 2)
				{
					valType = genTypeArgs[1];
				}


				if (objectValue == null)
				{
					return null;
				}

				// The new dictionary is returned even when the input is not an IDictionary, so
				// such input yields an empty dictionary rather than null.
				IDictionary dict = (IDictionary) Activator.CreateInstance(targetType);

				if (objectValue is IDictionary)
				{
					IDictionary param_dict = (IDictionary) objectValue; // same type, no converstion
					
					// Only direct ValueObject subclasses are matched. Keys are converted only in
					// this branch; for example, key "5" going into Dictionary<int, T> becomes 5.
					if (valType != null && valType.BaseType == typeof(ValueObject))
					{
						// j from dictionary to IDictionary with arbitrary key type
						foreach (DictionaryEntry i in param_dict)
						{
							ValueObject newValueObject = (ValueObject) Activator.CreateInstance(valType);
                			copyAttributes(i.Value, newValueObject); 

                			object key = convertToTypeValue(genTypeArgs[0], i.Key);
                			dict[key] = newValueObject;
                		}
					}
					else if (valType != null)
					{
						foreach (DictionaryEntry i in param_dict)
						{
							// Keys are kept as they are, and each value is converted to the
							// declared value type.
							dict[i.Key] = convertToTypeValue(valType, i.Value);
                		}
					}
					else
					{
						foreach (DictionaryEntry i in param_dict)
						{
							dict[i.Key] = i.Value;
                		}
					}
				}

				return dict;
			}
			// destination type is a ArrayList
			else if (targetType.FullName == "System.Collections.ArrayList")
			{		
				if (objectValue == null || (!(objectValue is IList)))
				{
					return null;	
				}

				IList srcList = (IList) objectValue;

				IList dstList = (IList) Activator.CreateInstance(targetType);

				// same type, no converstion
				for (int j = 0; j < srcList.Count; j++)
				{
                	dstList.Add(srcList[j]);
				}

				return dstList;
			}
			else if (targetType.FullName.StartsWith("System.Collections.Generic.List`"))
			{
				Type[] genTypeArgs = targetType.GetGenericArguments();
				Type elementType = null;
				if (genTypeArgs.Length >= 1)
				{
					elementType = genTypeArgs[0];
				}

				if (objectValue == null || (!(objectValue is IList)))
				{
					return null;	
				}

				IList srcList = (IList) objectValue;

				IList dstList = (IList) Activator.CreateInstance(targetType);
				
				if (elementType != null && elementType.BaseType == typeof(ValueObject))
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						ValueObject newValueObject = (ValueObject) Activator.CreateInstance(elementType);

						copyAttributes(srcList[j], newValueObject);

						// convertToTypeValue sees a ValueObject type here, so it copies the
						// freshly filled instance into another new instance field by field.
						dstList.Add(convertToTypeValue(genTypeArgs[0], newValueObject));
					}
				}
				else if (elementType != null)
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(convertToTypeValue(elementType, srcList[j]));
					}
				}
				else
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(srcList[j]);
					}
				}

				return dstList;
			}
			else if (targetType.Name.Contains("IDictionary"))
			{
				Type[] genTypeArgs = targetType.GetGenericArguments();
				Type valType = null;
				if (genTypeArgs.Length >= 2)
				{
					valType = genTypeArgs[1];
				}

				if (objectValue == null || (!(objectValue is IDictionary)))
				{
					return null;	
				}

				IDictionary param_dict = (IDictionary) objectValue;
				IDictionary dict = (IDictionary) Activator.CreateInstance(targetType);

				if (valType != null && valType.BaseType == typeof(ValueObject))
				{
					// j from dictionary to IDictionary with arbitrary key type
					foreach (DictionaryEntry i in param_dict)
					{
						ValueObject newValueObject = (ValueObject) Activator.CreateInstance(valType);
               			copyAttributes(i.Value, newValueObject); 

               			object key = convertToTypeValue(genTypeArgs[0], i.Key);
               			dict[key] = newValueObject;
               		}
				}
				else if (valType != null)
				{
					foreach (DictionaryEntry i in param_dict)
					{
						dict[i.Key] = convertToTypeValue(valType, i.Value);
               		}
				}
				else
				{
					foreach (DictionaryEntry i in param_dict)
					{
						dict[i.Key] = i.Value;
               		}
				}

				return dict;
			}
			else if (targetType == typeof(Color))
			{
				// Color values are handled by convertToColor through the convertToTypeValue
				// switch.
				return convertToTypeValue(targetType, objectValue);
			}
			else if (targetType.IsEnum)
			{
				// Enum.Parse accepts a member name or a numeric string, such as "Red" or "2". Null
				// becomes an empty string, and empty or unknown text throws ArgumentException,
				// which is not caught here.
				return Enum.Parse(targetType, objectValue == null ? string.Empty : objectValue.ToString());
			}
			else if (targetType.GetInterface("IList") != null)
			{
				Type[] genTypeArgs = targetType.GetGenericArguments();
				Type elementType = null;
				if (genTypeArgs.Length >= 1)
				{
					elementType = genTypeArgs[0];
				}

				if (objectValue == null || (!(objectValue is IList)))
				{
					return null;	
				}

				IList srcList = (IList) objectValue;

				IList dstList = (IList) Activator.CreateInstance(targetType);
				
				if (elementType != null && elementType.BaseType == typeof(ValueObject))
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						ValueObject newValueObject = (ValueObject) Activator.CreateInstance(elementType);

						copyAttributes(srcList[j], newValueObject);

						dstList.Add(convertToTypeValue(genTypeArgs[0], newValueObject));
					}
				}
				else if (elementType != null)
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(convertToTypeValue(elementType, srcList[j]));
					}
				}
				else
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(srcList[j]);
					}
				}
				return dstList;
			}
			// number and string types
			else
			{
				// Scalars go to convertToTypeValue; types it does not recognise pass through
				// unchanged.
				return convertToTypeValue(targetType, objectValue);
			}
		}

		// returns true if the attribute type matches or can be converted to a registered type,
		// returns false otherwise
		public bool _setAttribute(string name, object objectValue)
		{
			// get attribute by name
			FieldInfo f = m_Target.GetType().GetField(name);

			// GetField is case-sensitive and finds public fields only, so an unknown key returns
			// false and leaves the target untouched. Every matched field returns true, even when
			// SetFieldValue only logs a failed assignment.
			if (f == null)
			{
				return false;
			}

			if (f.FieldType.BaseType == typeof(ValueObject) || (f.FieldType.BaseType != null && f.FieldType.BaseType.BaseType == typeof(ValueObject)))
			{
				if (objectValue == null)
				{
					SetFieldValue(f, m_Target, null);
					return true;
				}

				// Reuses the existing nested instance, so only keys present in the input are
				// overwritten. For example, a nested object holding a=1 and b=2, given {a:5}, ends
				// with a=5 and b=2 and keeps the same reference.
				ValueObject currentValueObject = (ValueObject) f.GetValue(m_Target);
				if (currentValueObject == null)
				{
					currentValueObject = (ValueObject) Activator.CreateInstance(f.FieldType);
				}
				currentValueObject.copyFrom(objectValue);

				SetFieldValue(f, m_Target, currentValueObject);
			}
			else if (f.FieldType.IsArray)
			{
				// The current array is read so it can be filled in place when the lengths match.
				Array arrayValue = (Array)f.GetValue(m_Target);

				if (objectValue == null || (!(objectValue is Array) && !(objectValue is IList)))
				{
					SetFieldValue(f, m_Target, null);
					return true;	
				}

				IList newArray = (IList) objectValue;

				// match last
				if (arrayValue == null || arrayValue.Length != newArray.Count)
				{
					arrayValue = Array.CreateInstance(f.FieldType.GetElementType(), newArray.Count);
				}

				if (f.FieldType.GetElementType().IsSubclassOf(typeof(ValueObject))) // is array of objects
				{
					for (int j = 0; j < newArray.Count; j++)
					{
						Type elementType = f.FieldType.GetElementType();
						// Array elements that are ValueObjects are always rebuilt as new
						// instances, even when the array itself is reused.
						ValueObject newElementObject = (ValueObject) Activator.CreateInstance(elementType);

						copyAttributes(newArray[j], newElementObject);

						arrayValue.SetValue(newElementObject, j);
					}
				}
				else
				{
					// After the length check, arrayValue.Length equals newArray.Count, so every
					// input item is read once.
					for (int j = 0; j < arrayValue.Length; j++)
					{
						object val = convertToTypeValue(f.FieldType.GetElementType(), newArray[j]);
	                	arrayValue.SetValue(val, j);
					}
				}

				SetFieldValue(f, m_Target, arrayValue);
			}
			// destination type is a dictionary TYPEOF_IDICTIONARY, intentionally not converting to .IsSubclassOf
			else if (f.FieldType.Name.IndexOf("Dictionary") != -1 && !f.FieldType.IsInterface)
			{	
				Type[] genTypeArgs = f.FieldType.GetGenericArguments();
				Type valType = null;
				if (genTypeArgs.Length >= 2)
				{
					valType = genTypeArgs[1];
				}


				if (objectValue == null)
				{
					SetFieldValue(f, m_Target, null);
					return true;
				}

				// Any existing dictionary is replaced, not merged; input that is not an
				// IDictionary stores an empty dictionary.
				IDictionary dict = (IDictionary) Activator.CreateInstance(f.FieldType);

				if (objectValue is IDictionary)
				{
					IDictionary param_dict = (IDictionary) objectValue; // same type, no converstion
					
					if (valType != null && valType.BaseType == typeof(ValueObject))
					{
						// j from dictionary to IDictionary with arbitrary key type
						foreach (DictionaryEntry i in param_dict)
						{
							ValueObject newValueObject = (ValueObject) Activator.CreateInstance(valType);
                			copyAttributes(i.Value, newValueObject); 

                			object key = convertToTypeValue(genTypeArgs[0], i.Key);
                			dict[key] = newValueObject;
                		}
					}
					else if (valType != null)
					{
						foreach (DictionaryEntry i in param_dict)
						{
							dict[i.Key] = convertToTypeValue(valType, i.Value);
                		}
					}
					else
					{
						foreach (DictionaryEntry i in param_dict)
						{
							dict[i.Key] = i.Value;
                		}
					}
				}

				SetFieldValue(f, m_Target, dict);
			}
			// destination type is a ArrayList
			else if (f.FieldType.FullName == "System.Collections.ArrayList")
			{		
				// Unlike the dictionary branch, input that is not a list clears the field to null.
				if (objectValue == null || (!(objectValue is IList)))
				{
					SetFieldValue(f, m_Target, null);
					return true;	
				}

				IList srcList = (IList) objectValue;

				IList dstList = (IList) Activator.CreateInstance(f.FieldType);

				// same type, no converstion
				for (int j = 0; j < srcList.Count; j++)
				{
                	dstList.Add(srcList[j]);
				}

				SetFieldValue(f, m_Target, dstList);
			}
			else if (f.FieldType.FullName.StartsWith("System.Collections.Generic.List`"))
			{
				Type[] genTypeArgs = f.FieldType.GetGenericArguments();
				Type elementType = null;
				if (genTypeArgs.Length >= 1)
				{
					elementType = genTypeArgs[0];
				}

				if (objectValue == null || (!(objectValue is IList)))
				{
					SetFieldValue(f, m_Target, null);
					return true;	
				}

				IList srcList = (IList) objectValue;

				// A new list always replaces the field's current list, so earlier elements are
				// dropped.
				IList dstList = (IList) Activator.CreateInstance(f.FieldType);
				
				if (elementType != null && elementType.BaseType == typeof(ValueObject))
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						ValueObject newValueObject = (ValueObject) Activator.CreateInstance(elementType);

						copyAttributes(srcList[j], newValueObject);

						dstList.Add(convertToTypeValue(genTypeArgs[0], newValueObject));
					}
				}
				else if (elementType != null)
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(convertToTypeValue(elementType, srcList[j]));
					}
				}
				else
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(srcList[j]);
					}
				}

				SetFieldValue(f, m_Target, dstList);
			}
			else if (f.FieldType.Name.Contains("IDictionary"))
			{
				Type[] genTypeArgs = f.FieldType.GetGenericArguments();
				Type valType = null;
				if (genTypeArgs.Length >= 2)
				{
					valType = genTypeArgs[1];
				}

				if (objectValue == null || (!(objectValue is IDictionary)))
				{
					SetFieldValue(f, m_Target, null);
					return true;	
				}

				IDictionary param_dict = (IDictionary) objectValue;
				// An interface field with two generic arguments gets Dictionary<K,V>, for example
				// IDictionary<string,int> becomes Dictionary<string,int>; a non-generic
				// IDictionary gets a Hashtable; a concrete field type is created as declared.
				IDictionary dict = (IDictionary) Activator.CreateInstance(f.FieldType.IsInterface ? (genTypeArgs.Length == 2 ? typeof(Dictionary<,>).MakeGenericType(genTypeArgs) : typeof(Hashtable)) : f.FieldType);

				if (valType != null && valType.BaseType == typeof(ValueObject))
				{
					// j from dictionary to IDictionary with arbitrary key type
					foreach (DictionaryEntry i in param_dict)
					{
						ValueObject newValueObject = (ValueObject) Activator.CreateInstance(valType);
               			copyAttributes(i.Value, newValueObject); 

               			object key = convertToTypeValue(genTypeArgs[0], i.Key);
               			dict[key] = newValueObject;
               		}
				}
				else if (valType != null)
				{
					foreach (DictionaryEntry i in param_dict)
					{
						dict[i.Key] = convertToTypeValue(valType, i.Value);
               		}
				}
				else
				{
					foreach (DictionaryEntry i in param_dict)
					{
						dict[i.Key] = i.Value;
               		}
				}
				SetFieldValue(f, m_Target, dict);
			}
			else if (f.FieldType == typeof(Color))
			{
				SetFieldValue(f, m_Target, convertToTypeValue(f.FieldType, objectValue));
			}
			else if (f.FieldType.IsEnum)
			{
				// Enum.Parse exceptions are not ArgumentException-guarded here; empty or unknown
				// text throws out of _setAttribute.
				SetFieldValue(f, m_Target, Enum.Parse(f.FieldType, objectValue == null ? string.Empty : objectValue.ToString()));
			}
			else if (f.FieldType.GetInterface("IList") != null)
			{
				Type[] genTypeArgs = f.FieldType.GetGenericArguments();
				Type elementType = null;
				if (genTypeArgs.Length >= 1)
				{
					elementType = genTypeArgs[0];
				}

				if (objectValue == null || (!(objectValue is IList)))
				{
					SetFieldValue(f, m_Target, null);
					return true;	
				}

				IList srcList = (IList) objectValue;

				IList dstList = (IList) Activator.CreateInstance(f.FieldType);
				
				if (elementType != null && elementType.BaseType == typeof(ValueObject))
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						ValueObject newValueObject = (ValueObject) Activator.CreateInstance(elementType);

						copyAttributes(srcList[j], newValueObject);

						dstList.Add(convertToTypeValue(genTypeArgs[0], newValueObject));
					}
				}
				else if (elementType != null)
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(convertToTypeValue(elementType, srcList[j]));
					}
				}
				else
				{
					for (int j = 0; j < srcList.Count; j++)
					{
						dstList.Add(srcList[j]);
					}
				}
				SetFieldValue(f, m_Target, dstList);
			}
			// number and string types
			else
			{
				// Values that convertToTypeValue passes through unchanged reach SetValue as they
				// are, and a type mismatch is logged and ignored.
				SetFieldValue(f, m_Target, convertToTypeValue(f.FieldType, objectValue));
			}

			return true;
		}

		// returns the attribute by name, or null if not exists
		public object getAttribute(string name)
		{
			// get attribute by name
			FieldInfo f = m_Target.GetType().GetField(name);

			// Returns the raw field value without conversion; a missing field and a field holding
			// null both yield null.
			if (f == null)
			{
				return null;
			}

			object objectValue = f.GetValue(m_Target);
			return objectValue;

		}

		public static object convertToTypeValue(Type dstType, object objectValue)
		{
			// Matches only ValueObject itself or a direct subclass, and builds a new instance
			// filled through copyFrom.
			if (dstType == typeof(ValueObject) || dstType.BaseType == typeof(ValueObject))
			{
				ValueObject newValueObject = (ValueObject) Activator.CreateInstance(dstType);
				
				newValueObject.copyFrom(objectValue);
				return newValueObject;
			}
			else
			{
				// Switches on the short type name, so types outside this list, such as long or
				// byte, fall to the pass-through at the end.
				switch (dstType.Name)
				{
					case "Int32":
						return ValueObject.convertToInt(objectValue);
						
					case "UInt32":
						return ValueObject.convertToUInt(objectValue);	
						
					case "String":
						// Null stays null and anything else is turned into text; for example, 42
						// becomes "42".
						return objectValue == null ? (object)null : objectValue.ToString();

					case "Double":
						return ValueObject.convertToDouble(objectValue);
						
					case "Single":
					case "Float":
						return ValueObject.convertToFloat(objectValue);	

					case "Boolean":
						return ValueObject.convertToBool(objectValue);	

					case "Color":
						return ValueObject.convertToColor(objectValue);	

					case "Vector3":
						return ValueObject.convertToVector3(objectValue);	
					case "String[]":
						return ValueObject.convertToStringArray(objectValue);	
				}
			}

			// pass through
			return objectValue;
			
		}
		
		
		static public void copyAttributes(object from, object to)
		{
			// A null source leaves the destination untouched.
			if (from == null)
			{
				return;
			}

			// The destination must not be null, since its type is read straight away.
			Type targetType = to.GetType();

			//get the public fields for this type
     		FieldInfo[] fields = _GetFields(targetType);

			// Dictionary keys are turned into text and sent through setAttribute, so each value is
			// converted to its field's type and unknown keys are ignored. A destination that is
			// not a ValueObject is wrapped for the call, and the changes land on that object.
			if (from is IDictionary)
			{
				IDictionary fromDict = (IDictionary) from;

				foreach (DictionaryEntry i in fromDict)
				{
					ValueObject vop = null;
					if (to is ValueObject)
					{
						vop = to as ValueObject;
						string name = i.Key.ToString();

					    vop.setAttribute(name, i.Value);
					}
					else
					{
				        vop = new ValueObject(to);
				        vop.setAttribute(i.Key.ToString(), i.Value);
				    }
				}
			}
			else
			{
				// Object sources are copied by matching field names, and values are assigned raw
				// with no conversion. Nested references are shared rather than duplicated, and
				// same-named public static fields are copied too.
				Type type = from.GetType();
				FieldInfo[] sourceFields = _GetFields(type);

	    		// for each source field
	    		foreach ( FieldInfo sf in sourceFields)
	    		{
					// ignore literals
					if (sf.IsLiteral)
					{
						// Const fields appear in GetFields but cannot be assigned, so they are
						// skipped as sources.
						continue;
					}

	    			// find matching dest field
	    			foreach( FieldInfo f in fields)
	    			{
	    				if (f.Name == sf.Name)
	    				{
							// The first destination field with the same name wins, and a type
							// mismatch is logged by SetFieldValue.
							SetFieldValue(f, to, sf.GetValue(from));
	    					break;
	    				}
	    			}


	    		}
			}
		}

		public T clone<T>() where T : ValueObject
		{
			// Yields null when the clone's runtime type is not T.
			return clone() as T;
		}

		public ValueObject clone()
		{
			Type type = m_Target.GetType();
			// The target's type must be a ValueObject with a parameterless constructor; a wrapper
			// around an outside object fails this cast.
			ValueObject newObject = (ValueObject) Activator.CreateInstance(type);

			// The source is not a dictionary, so the clone is a shallow field-by-field copy.
			copyAttributes(m_Target, newObject);

			return newObject;
		}

		// deep shallow, shallow copy of object other to retain existing references, yet still replace target object values
		public void copyFrom(object other)
		{
			// A dictionary goes through setAttribute on the target, while any other object copies
			// same-named fields over the current values.
			copyAttributes(other, m_Target);
		}

		public void copyTo(object other)
		{
			copyAttributes(m_Target, other);
		}

		// compares the fields of this object with those of other, ignoring fields only present in other
		public string[] getChangedFields(object other)
		{
			if (other == null)
			{
				// A null argument returns null, not an empty array.
				return null;
			}

			List<string> changed = new List<string>();

			// get src
			Type srcType = m_Target.GetType();
			FieldInfo[] srcFields = _GetFields(srcType);

			// get dst
			Type dstType = other.GetType();
			FieldInfo[] dstFields = _GetFields(dstType);

			// Lists this target's public fields whose values differ, or that have no same-named
			// field in other.
			foreach (FieldInfo srcField in srcFields)
			{
				bool bFound = false;

				foreach (FieldInfo dstField in dstFields)
				{
					if (srcField.Name == dstField.Name)
					{
						// compare arrays
						if (srcField.FieldType.IsArray && dstField.FieldType.IsArray)
						{
							Array arraySrc = (Array)srcField.GetValue(m_Target);
							Array arrayDst = (Array)dstField.GetValue(other);

							// both null
							if (arraySrc == null && arrayDst == null)
							{
								bFound = true;
							}
							// both values
							else if ((arraySrc != null && arrayDst != null) // both arrays
								&& arraySrc.Length == arrayDst.Length // same length
								&& srcField.FieldType.GetElementType() == dstField.FieldType.GetElementType() // same type
									)
							{
								// the elements are the same, if they are VOs, recurse, otherwise compare equality
								bool bArrayElemsEqual = true;
								for (int j = 0; j < arraySrc.Length; j++)
								{
									object v1 = arraySrc.GetValue(j);
									object v2 = arrayDst.GetValue(j);

									bool bArrayElemEqual = false;

									if (v1 is ValueObject && v2 is ValueObject)
									{
										ValueObject valueObject1 = (ValueObject) v1;
										ValueObject valueObject2 = (ValueObject) v2;

										string[] changed_sub = valueObject1.getChangedFields(valueObject2);

										// ValueObject elements are compared recursively; they are
										// equal when the nested comparison reports no changed
										// fields.
										bArrayElemEqual = changed_sub.Length == 0;
									}
									else
									{
										// Other elements are compared with == on object, which is
										// reference identity.
										bArrayElemEqual = (v1 == v2);
									}

									if (!bArrayElemEqual)
									{
										bArrayElemsEqual = false;
										break;
									}
								}

								bFound = bArrayElemsEqual;
							}
							else
							{
								bFound = false;
							}
						}

						else
						{
							// object.Equals gives value equality for boxed numbers and strings,
							// such as 3 and 3. ValueObject does not override Equals, so nested
							// value objects match only when they are the same instance.
							bFound = object.Equals(srcField.GetValue(m_Target), dstField.GetValue(other));
						}

						// Only the first field with a matching name is compared.
						break; // EARLY for(FieldInfo found something field to compare with
					}
				}

				// found no attribute in the other object, so the field must have been removed
				if (!bFound)
				{
					changed.Add(srcField.Name);
				}
			}

			return changed.ToArray();
		}

		public static int convertToInt(object obj)
		{
			// Null, unlisted types such as long or bool, and unparsable strings all give 0.
			if (obj == null)
			{
				return 0;
			}

			if (obj is uint)
			{
				// In an unchecked context, values above int.MaxValue wrap; for example, 4294967295
				// becomes -1.
				return (int)(uint)obj;
			}
			else if (obj is int)
			{
				return (int)obj;
			}
			else if (obj is float)
			{
				// Casting a float or double truncates toward zero, so 2.9 gives 2 and -2.9 gives
				// -2.
				return (int)(float)obj;										
			}
			else if (obj is double)
			{
				return (int)(double)obj;										
			}
			else if (obj is string)
			{
				int i = 0;
				// TryParse accepts integers only, so "3.5" fails and the method returns 0.
				if (int.TryParse(obj as string, out i))
				{
					return i;
				}								
			}

			return 0;
		}

		public int getInt(string name)
		{
			return convertToInt(getAttribute(name));
		}

		public static uint convertToUInt(object obj)
		{
			if (obj == null)
			{
				return 0;
			}

			if (obj is int)
			{
				// In an unchecked context, negative ints wrap; for example, -1 becomes 4294967295.
				return (uint)(int)obj;
			}
			else if (obj is float)
			{
				return (uint)(float)obj;										
			}
			else if (obj is double)
			{
				return (uint)(double)obj;										
			}
			else if (obj is string)
			{
				uint i = 0;
				if (uint.TryParse(obj as string, out i))
				{
					return i;
				}								
			}
			return 0;
		}

		public static double convertToDouble(object obj)
		{
			if (obj == null)
			{
				return 0;
			}

			if (obj is int)
			{
				return (int)obj;
			}
			else if (obj is float)
			{
				return (float)obj;										
			}
			else if (obj is double)
			{
				return (double)obj;										
			}
			else if (obj is string)
			{
				double i = 0;
				// Parses with the current culture's number format, so a decimal separator that
				// does not match makes the parse fail and the method return 0.
				if (double.TryParse(obj as string, out i))
				{
					return i;
				}								
			}

			return 0;
		}

		public static float convertToFloat(object obj)	
		{
			if (obj == null)
			{
				return 0.0f;
			}

			if (obj is int)
			{
				return (int)obj;
			}
			else if (obj is float)
			{
				return (float)obj;										
			}
			else if (obj is double)
			{
				// Narrowing a double to float loses precision beyond float range and digits.
				return (float)(double)obj;										
			}
			else if (obj is string)
			{
				float i = 0;
				if (float.TryParse(obj as string, out i))
				{
					return i;
				}								
			}

			return 0;
		}

		public float getFloat(string name)
		{
			return convertToFloat(getAttribute(name));
		}

		public static bool convertToBool(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// Any non-zero number is true. Strings must parse as numbers, so "1" is true, while
			// "0.0" and "true" are false.
			if (obj is int)
			{
				return ((int)obj) != 0;
			}
			else if (obj is float)
			{
				return ((float)obj) != 0;										
			}
			else if (obj is double)
			{
				return ((double)obj) != 0;										
			}
			else if (obj is bool)
			{
				return (bool)obj;										
			}
			else if (obj is string)
			{
				float i = 0;
				if (float.TryParse(obj as string, out i))
				{
					return i != 0;
				}								
			}

			return false;
		}

		public static Color convertToColor(object obj)
		{
			// Starts from opaque black (0,0,0,1), so missing components keep those values; for
			// example, [1, 0.5] gives r=1, g=0.5, b=0, a=1.
			Color c = Color.black;

			if (obj == null)
			{
				return c;
			}

			if (obj is Color)
			{
				return (Color)obj;	
			}
			else if (obj is Array)
			{
				Array a = (Array)obj;

				if (a.Length >= 1)
				{
					c.r = convertToFloat(a.GetValue(0));
				}
				if (a.Length >= 2)
				{
					c.g = convertToFloat(a.GetValue(1));
				}
				if (a.Length >= 3)
				{
					c.b = convertToFloat(a.GetValue(2));
				}
				if (a.Length >= 4)
				{
					c.a = convertToFloat(a.GetValue(3));
				}
				
				return c;
			}
			else if (obj is IList)
			{
				IList a = (IList)obj;

				if (a.Count >= 1)
				{
					c.r = convertToFloat(a[0]);
				}
				if (a.Count >= 2)
				{
					c.g = convertToFloat(a[1]);
				}
				if (a.Count >= 3)
				{
					c.b = convertToFloat(a[2]);
				}
				if (a.Count >= 4)
				{
					c.a = convertToFloat(a[3]);
				}
				
				return c;
			}
			
			// Any other input type gives opaque black.
			return c;
		}

		public static Vector3 convertToVector3(object obj)
		{
			// Missing components stay 0, so [1, 2] gives (1, 2, 0), and unsupported input gives
			// Vector3.zero.
			Vector3 v = Vector3.zero;
			
			if (obj == null)
			{
				return v;
			}

			if (obj is Vector3)
			{
				return (Vector3)obj;	
			}
			else if (obj is Array)
			{
				Array a = (Array)obj;

				if (a.Length >= 1)
				{
					v.x = convertToFloat(a.GetValue(0));
				}
				if (a.Length >= 2)
				{
					v.y = convertToFloat(a.GetValue(1));
				}
				if (a.Length >= 3)
				{
					v.z = convertToFloat(a.GetValue(2));
				}

				return v;
			}
			else if (obj is IList)
			{
				IList a = (IList)obj;

				if (a.Count >= 1)
				{
					v.x = convertToFloat(a[0]);
				}
				if (a.Count >= 2)
				{
					v.y = convertToFloat(a[1]);
				}
				if (a.Count >= 3)
				{
					v.z = convertToFloat(a[2]);
				}

				return v;
			}
			
			return v;
		}

		public static string[] convertToStringArray(object obj)
		{
			// Null and non-list input give an empty array, not null; null elements stay null in
			// the result.
			if (obj is IList)
			{
				IList array = obj as IList;

				string[] ret = new string[array.Count];

				for (int i = 0; i < array.Count; i++)
				{
					object o = array[i];
					ret[i] = o != null ? o.ToString() : null;
				}

				return ret;
			}

			return new string[] {};
		}

		public override int GetHashCode()
		{
			// Keeps the inherited reference-based hash, which matches the inherited reference
			// Equals.
			return base.GetHashCode();
		}
		
		public string getString(string name)
		{
			object val = getAttribute(name);
			// Turns the raw field value into text, so an int field holding 7 gives "7".
			return val == null ? null : val.ToString();
		}

		// hypothetical alternative to getString
		public T getAs<T>(string name) where T : class 
		{
			object val = getAttribute(name);
			// The as cast gives null instead of throwing when the field value is not a T.
			return val == null ? null : val as T;
		}

		// recommended
		public string toJson()
		{
			// Passes this instance, not m_Target, to the encoder.
			return JSON.encode(this);
		}

		// static
		public static T fromJson<T>(string jsonStr, T defaultValue = null) where T : ValueObject
		{
			object obj = null;
			try
			{
				obj = JSON.decode(jsonStr, true);	
			}
			catch (JSONParserException e)
			{
				// Only JSONParserException is caught and logged with the failing index and text;
				// obj stays null, so the default is returned.
				Debug.LogWarning("fromJson() JSON parse failed at index: " + e.errorIndex + ", json: " + e.json);
			}
			

			if (obj == null)
			{
				return defaultValue;
			}

			// T must have a public parameterless constructor.
			T newValueObject = (T) Activator.CreateInstance(typeof(T));

			// Decoded dictionaries go key by key through setAttribute, so keys without a matching
			// public field are ignored.
			newValueObject.copyFrom(obj);
			
			if (!newValueObject.validate())
			{
				// When validation fails, the filled object is discarded and the caller's default
				// is returned instead.
				return defaultValue;
			}

			return newValueObject;
		}
	}
}

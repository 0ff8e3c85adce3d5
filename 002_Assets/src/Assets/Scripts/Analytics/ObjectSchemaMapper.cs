/*
 * Rewrites a flat parameter dictionary into nested sections, following per-event schemas.
 * MapEvents finds the schema for the event name. GenerateSchema builds a skeleton in which every
 * declared parameter is set to null, with root parameters at the top level and the others inside
 * one dictionary per section. PropagateParameters copies each input value into the section that
 * lists its key. RecursiveStripSectionTags drops entries that are still null and trims each key to
 * the text after its last separator. Subclasses supply schemas by overriding InitSchema, and may
 * override the root name and the separator.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectSchemaMapper : AnalyticsMapper
{
    /// <summary>
    /// Filled by InitSchema overrides. Only the first schema whose EventId matches is used.
    /// </summary>
    public readonly List<EventSchema> EventSchemas = new List<EventSchema>();

    public ObjectSchemaMapper()
    {
        // InitSchema is a virtual call in the base constructor, so an override runs before the
        // derived constructor's body has executed.
        InitSchema();
    }

    protected virtual string GetRootIdentifier()
    {
        return "root";
    }

    protected virtual string GetSeparatorIdentifier()
    {
        return ":";
    }

    protected virtual void InitSchema()
    {
    }

    public Dictionary<string, object> MapEvents(string eventName, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> mappedParameters = new Dictionary<string, object>();

        // find schema for eventid
        EventSchema eventSchema = EventSchemas.Find(s => s.EventId == eventName);
        if (eventSchema == null)
        {
            // An event with no schema gets the caller's own dictionary back, unchanged and not
            // copied.
            return parameters;
        }

        // The skeleton must exist first, because PropagateParameters indexes into the section
        // dictionaries it creates.
        GenerateSchema(mappedParameters, eventSchema);

        PropagateParameters(parameters, mappedParameters, eventSchema);

        // Stripping also removes schema placeholders that no input value filled.
        mappedParameters = RecursiveStripSectionTags(mappedParameters);

        return mappedParameters;
    }

    Dictionary<string, object> RecursiveStripSectionTags(Dictionary<string, object> mappedparameters)
    {
        Dictionary<string, object> rebuiltDictionary = new Dictionary<string, object>();

        foreach (KeyValuePair<string, object> stringObjectPair in mappedparameters)
        {
            // Null params are not expected; skip them so that we don't crash
            object value = stringObjectPair.Value;
            // This also discards null placeholders left by GenerateSchema.
            if(value == null)
            {
                continue;
            }

            string parameterName = stringObjectPair.Key;
            // For example, "attributes:startup_duration" becomes "startup_duration", and keys
            // without a separator are kept as they are. If two keys trim to the same name, Add
            // throws ArgumentException.
            int index = parameterName.LastIndexOf(GetSeparatorIdentifier());
            if (index >= 0)
            {
                parameterName = parameterName.Substring(index + 1);
            }

            // jump into recursion
            if (value is Dictionary<string, object>)
            {
               // A section whose parameters were all left null comes back as an empty dictionary
               // and is still included.
               value = RecursiveStripSectionTags(stringObjectPair.Value as Dictionary<string, object>);
            }

            rebuiltDictionary.Add(parameterName, value);
        }

        return rebuiltDictionary;
    }

    private void PropagateParameters(Dictionary<string, object> parameters, Dictionary<string, object> mappedparameters, EventSchema eventSchema)
    {
        foreach (KeyValuePair<string, object> stringObjectPair in parameters)
        {
            object value = stringObjectPair.Value;
            if(value == null)
            {
                continue;
            }

            // The first section in schema order whose list contains the key wins. Keys that appear
            // in no section are dropped.
            string objectSectionName = FindSection(eventSchema, stringObjectPair.Key);
            if (objectSectionName == null)
            {
                continue;
            }

            if (objectSectionName == GetRootIdentifier())
            {
                // Root values go to the top level under their original key, which is trimmed
                // later.
                mappedparameters[stringObjectPair.Key] = stringObjectPair.Value;
            }
            else
            {
                (mappedparameters[objectSectionName] as Dictionary<string,object>)[stringObjectPair.Key] = stringObjectPair.Value;
            }
        }
    }

    private string FindSection(EventSchema eventSchema, string key)
    {
        foreach (EventSchema.ObjectSchema objectSchema in eventSchema.Objects)
        {
            if (ArrayUtils.Contains(objectSchema.Parameters, key))
            {
                return objectSchema.Name;
            }
        }

        return null;
    }

    private void GenerateSchema(Dictionary<string, object> mappedparameters, EventSchema eventSchema)
    {
        foreach (EventSchema.ObjectSchema objectSchema in eventSchema.Objects)
        {
            // Root parameters are added directly to the top-level dictionary.
            if (objectSchema.Name == GetRootIdentifier())
            {
                foreach (string parameter in objectSchema.Parameters)
                {
                    AddParameter(mappedparameters, parameter, objectSchema, eventSchema);
                }
            }
            else
            {
                // Two ObjectSchemas with the same name share one section dictionary.
                if (mappedparameters.ContainsKey(objectSchema.Name))
                {
                    Dictionary<string, object> parameters = mappedparameters[objectSchema.Name] as Dictionary<string, object>;
                    foreach (string parameter in objectSchema.Parameters)
                    {
                        AddParameter(parameters, parameter, objectSchema, eventSchema);
                    }
                }
                else
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    foreach (string parameter in objectSchema.Parameters)
                    {
                        AddParameter(parameters, parameter, objectSchema, eventSchema);
                    }
                    mappedparameters.Add(objectSchema.Name, parameters);
                }
            }
        }
    }

    private void AddParameter(Dictionary<string, object> parameters, string parameter, EventSchema.ObjectSchema objectSchema, EventSchema eventSchema)
    {
        if (parameters.ContainsKey(parameter))
        {
            // A duplicate parameter name within one target dictionary is logged, and the first
            // placeholder is kept.
            Logger.Error(LogArea.Analytics, string.Format("Parameter {0} already exists in {1} for event {2}", parameter, objectSchema.Name, eventSchema.EventId));
            return;
        }

        parameters.Add(parameter, null);
    }

    /// <summary>
    /// Pairs an event id with its ordered list of sections.
    /// </summary>
    public class EventSchema
    {
        public string EventId;
        public ObjectSchema[] Objects;

        public EventSchema(string eventId, params ObjectSchema[] objects)
        {
            this.EventId = eventId;
            this.Objects = objects;
        }

        public EventSchema(string eventId, ObjectSchema[] commonObjects, params ObjectSchema[] objects)
        {
            this.EventId = eventId;
            this.Objects = commonObjects;
            ArrayUtils.AddToArray(ref Objects, objects);
        }

        /// <summary>
        /// Adds a section that takes every parameter in the group's All list. It returns this so
        /// calls can be chained.
        /// </summary>
        public EventSchema AddAll<CG>(CG cg) where CG : CommonAnalyticEvents.IParameterGroupConfig
        {
            ArrayUtils.AddToArray(ref Objects, new ObjectSchema(cg.Name, cg.All));
            return this;
        }

        public EventSchema Add<CG>(CG cg, params string[] parameters) where CG : CommonAnalyticEvents.IParameterGroupConfig
        {
            ArrayUtils.AddToArray(ref Objects, new ObjectSchema(cg.Name, parameters));
            return this;
        }

        public EventSchema Add(string name, params string[] parameters)
        {
            ArrayUtils.AddToArray(ref Objects, new ObjectSchema(name, parameters));
            return this;
        }

        /// <summary>
        /// A section name, or the root identifier, together with the parameter keys that belong to
        /// it.
        /// </summary>
        public class ObjectSchema
        {
            public string Name;
            public string[] Parameters;

            public ObjectSchema(string name, params string[] parameters)
            {
                this.Name = name;
                this.Parameters = parameters;
            }
        }
    }
}

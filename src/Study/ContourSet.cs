/*
 * Holds one contour set as read-only fields: the contour class, the regeneration mode, a
 * distractor flag and optional adaptive parameters. It is built in code or from a JSON object
 * whose only required key is Contour, and Serialize writes it back, leaving out values that equal
 * the defaults. A null parameter array means none were given, so Serialize leaves the key out; an
 * empty array is kept and written as an empty list.
 */
using System.Collections.Generic;
using LightJson;
using System.Linq;
using UnityEngine;
using BGC.IO;

namespace Study
{
    public struct ContourSet
    {
        public readonly ContourClass contourClass;
        public readonly ContourRegeneration contourRegeneration;
        public readonly bool distractors;
        public readonly ContourAdaptiveParameter[] contourParameters;


        public ContourSet(
            ContourClass contourClass,
            ContourRegeneration regen = ContourRegeneration.None,
            bool dist = false,
            IEnumerable<ContourAdaptiveParameter> param = null
            )
        {
            this.contourClass = contourClass;
            this.contourRegeneration = regen;
            this.distractors = dist;
            // A null stays null instead of turning into an empty array, which keeps "no
            // parameters" apart from "an empty list".
            this.contourParameters = param == null ? null : param.ToArray();
        }

        public ContourSet(JsonObject data)
        {
            // Contour is read without a key check.
            this.contourClass = Serialization.ParseContourClass((string)data["Contour"]);

            if (data.ContainsKey("Regeneration"))
                this.contourRegeneration = Serialization.ParseContourRegeneration((string)data["Regeneration"]);
            else
                this.contourRegeneration = ContourRegeneration.None;

            if (data.ContainsKey("Distractors"))
                this.distractors = data["Distractors"].AsBoolean;
            else
                this.distractors = false;

            if (data.ContainsKey("Parameters"))
                this.contourParameters = ContourSessionElement.ParseContourParameterList(data["Parameters"]);
            else
                this.contourParameters = null;
        }

        public JsonObject Serialize()
        {
            var jsonObject = new JsonObject();

            jsonObject.Add("Contour", Serialization.ToSerializationString(this.contourClass));

            if (this.contourRegeneration != ContourRegeneration.None)
                jsonObject.Add("Regeneration", Serialization.ToSerializationString(this.contourRegeneration));
            if (this.distractors)
                jsonObject.Add("Distractors", this.distractors);
            // An empty non-null array is still written, so a JSON "Parameters": [] survives a
            // round trip.
            if (this.contourParameters != null)
                jsonObject.Add("Parameters", ContourSessionElement.SerializeContourParameterList(this.contourParameters));

            return jsonObject;
        }
    }
}

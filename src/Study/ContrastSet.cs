/*
 * Holds one contrast task as read-only fields: task mode, distractor type, optional
 * spatial-frequency list and duration. It is built in code or from a JSON object whose only
 * required key is Task, and Serialize leaves out a None distractor, a missing or empty frequency
 * list and a duration of exactly 30. Equality compares all four fields and compares frequency
 * lists element by element; the hash uses a subset of those fields, so equal sets always hash
 * alike.
 */
using System;
using System.Linq;
using LightJson;
using UnityEngine;

namespace Study
{
    /// <summary>
    /// Creates a new session element of the Contrast game mode with the given parameters.
    /// </summary>
    /// <param name="taskMode">The task mode to use.</param>
    /// <param name="distractorType">The type of distractor used in the </param>
    /// <param name="taskDuration">The desired length of this sub-element.</param>
    public readonly struct ContrastSet
    {
        public readonly ContrastGameCoordinator.ContrastTaskMode taskMode;
        public readonly DistractorType distractorType;
        /// <summary>
        /// Null means no list. The JSON constructor turns an empty list into null, but the code
        /// constructor keeps whatever array it is given.
        /// </summary>
        public readonly float[] cyclesPerDegreeList;
        /// <summary>
        /// The default is 30 in both constructors, and that value is left out when serializing.
        /// </summary>
        public readonly float taskDuration;

        
        public ContrastSet(ContrastGameCoordinator.ContrastTaskMode taskMode, DistractorType distractorType = DistractorType.None, float[] cyclesPerDegreeList = null, float taskDuration = 30)
        {
            this.taskMode = taskMode;
            this.distractorType = distractorType;
            // The array reference is stored, not copied, so the struct is read-only but the
            // array's contents are not.
            this.cyclesPerDegreeList = cyclesPerDegreeList;
            this.taskDuration = taskDuration;
        }

        public ContrastSet(JsonObject data)
        {
            this.taskMode = Serialization.ParseContrastTaskMode((string)data["Task"]);

            if (data.ContainsKey("Distractor"))
                this.distractorType = Serialization.ParseDistractorType((string)data["Distractor"]);
            else
                this.distractorType = DistractorType.None;

            if (data.ContainsKey("CyclesPerDegreeList"))
            {
                // Each entry is read with AsNumber and narrowed to float, so [0.5, 2] becomes
                // {0.5f, 2f}.
                this.cyclesPerDegreeList = data["CyclesPerDegreeList"].AsJsonArray
                    .Select(x => (float)x.AsNumber).ToArray();

                if (this.cyclesPerDegreeList.Length == 0)
                    this.cyclesPerDegreeList = null;
            }
            else
                this.cyclesPerDegreeList = null;

            if (data.ContainsKey("TaskDuration"))
                this.taskDuration = (float)data["TaskDuration"].AsNumber;
            else
                this.taskDuration = 30;
        }

        public JsonObject Serialize()
        {
            var jsonObject = new JsonObject();

            jsonObject.Add("Task", Serialization.ToSerializationString(this.taskMode));
            if (this.distractorType != DistractorType.None)
                jsonObject.Add("Distractor", Serialization.ToSerializationString(this.distractorType));
            if (this.cyclesPerDegreeList != null && this.cyclesPerDegreeList.Length > 0)
                jsonObject.Add("CyclesPerDegreeList", new JsonArray(this.cyclesPerDegreeList.Select(x => (JsonValue)(double)x).ToArray()));
            // Exact float comparison: a duration of 30.0 read from JSON is left out again.
            if (taskDuration != 30)
                jsonObject.Add("TaskDuration", (double)this.taskDuration);

            return jsonObject;
        }

        /// <summary>
        /// Mixes the task mode, the distractor and every frequency entry with a fixed multiply-add;
        /// taskDuration is not hashed, and null and empty lists hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 417191074;

            hashCode = hashCode * -1521134295 + taskMode.GetHashCode();
            hashCode = hashCode * -1521134295 + distractorType.GetHashCode();
            if (cyclesPerDegreeList != null)
                for (int i = 0; i < cyclesPerDegreeList.Length; i++)
                    hashCode = hashCode * -1521134295 + cyclesPerDegreeList[i].GetHashCode();

            return hashCode;
        }

        /// <summary>
        /// The in parameters pass both structs by reference without copying.
        /// </summary>
        public static bool operator ==(in ContrastSet left, in ContrastSet right)
        {
            if (left.taskMode != right.taskMode
                || left.distractorType != right.distractorType
                || left.taskDuration != right.taskDuration)
            {
                return false;
            }

            // The same reference, including both lists being null, counts as equal; a null list
            // against an empty one does not.
            if (left.cyclesPerDegreeList == right.cyclesPerDegreeList)
                return true;
            if (left.cyclesPerDegreeList == null || right.cyclesPerDegreeList == null)
                return false;

            // Separate arrays with the same values in the same order, such as {0.5f, 1f} and
            // {0.5f, 1f}, count as equal.
            return (left.cyclesPerDegreeList.SequenceEqual(right.cyclesPerDegreeList));
        }

        public static bool operator !=(in ContrastSet left, in ContrastSet right)
        {
            return !(left == right);
        }
    }
}

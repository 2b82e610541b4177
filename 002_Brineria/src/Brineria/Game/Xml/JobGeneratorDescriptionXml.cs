/*
 * Converts job generator descriptions to and from a single Generator element that carries a type
 * number, two float values and a probability as attributes. Default returns one shared instance,
 * built on first access.
 */
using System.Xml.Linq;
using Brineria.Game.Jobs;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    /// <summary>
    /// Converter for job generator description
    /// </summary>
    public class JobGeneratorDescriptionXml : XConverter<JobGeneratorDescription>
    {
        protected static JobGeneratorDescriptionXml defaultConverter;

        /// <summary>
        /// Constructor
        /// </summary>
        public JobGeneratorDescriptionXml() : this("Generator") { }

        /// <summary>
        /// See base
        /// </summary>
        /// <param name="name">The name of the element</param>
        public JobGeneratorDescriptionXml(XName name) : base(name) { }

        /// <summary>
        /// Default converter
        /// </summary>
        public static JobGeneratorDescriptionXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new JobGeneratorDescriptionXml()); }
        }

        // Xml names
        public XName Type = "type";
        public XName Val1 = "val1";
        public XName Val2 = "val2";
        public XName Probability = "probability";

        /// <summary>
        /// Convert Xml to a JobGeneratorDescription
        /// </summary>
        /// <param name="xml">The xml to convert</param>
        /// <returns>resultant description</returns>
        public override JobGeneratorDescription ToObject(XElement xml)
        {
            JobGeneratorDescription value;
            // Missing attributes become 0, and type is read as an integer and cast to
            // JobGenerationType without a range check. For type="2" probability="0.5" val1="1" the
            // result has type (JobGenerationType)2, probability 0.5, val1 1 and val2 0.
            value =  new JobGeneratorDescription
                    {
                        jobGenerationType = (JobGenerationType) ((int?)xml.Attribute(Type) ?? default(int)),
                        val1 = ((float?)xml.Attribute(Val1) ?? default(float)),
                        val2 = ((float?)xml.Attribute(Val2) ?? default(float)),
                        probability = ((float?)xml.Attribute(Probability) ?? default(float))
                    };

            return value;
        }

        public override XElement ToXml(JobGeneratorDescription value)
        {
            // All four attributes are always written, with type as its integer value so that
            // ToObject can cast it back.
            var element = new XElement(XName,
                new XAttribute(Type, (int)value.jobGenerationType),
                new XAttribute(Probability, value.probability),
                new XAttribute(Val1, value.val1),
                new XAttribute(Val2, value.val2)
                );

            return element;
        }
    }
}

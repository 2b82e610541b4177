/*
 * Converts camera presets to and from "Camera" elements. The flags attribute records which parts
 * of a preset are set. ToXml writes position, rotation, zoom and view only when their flags are
 * set, and returns null for a null preset or one with no flags. ToObject reads every attribute
 * regardless of the flags, using zero vectors, zoom 100 and isOrthographic false when attributes
 * are missing.
 */
namespace Brineria.Game.Xml
{
    using Brineria.Xml;
    using UnityEngine;
    using System.Xml.Linq;

    public class CameraControlPresetXml : XConverter<CameraControl.Preset>
    {
        public const string Position = "pos";
        public const string Rotation = "rot";
        public const string Zoom = "zoom";
        public const string View = "view";
        public const string DataFlag = "flags";

        protected static CameraControlPresetXml defaultConverter;

        public CameraControlPresetXml() : this("Camera")
        {
        }

        public CameraControlPresetXml(string name) : base(name)
        {
        }

        public static CameraControlPresetXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new CameraControlPresetXml());
            }
        }

        public override CameraControl.Preset ToObject(XElement xml)
        {
            // A null element yields a null preset, so a missing camera element reads as no preset.
            if (xml == null)
                return null;
            var preset = new CameraControl.Preset()
            {
                dataFlag = (CameraControl.DataFlag) ((int?) xml.Attribute(DataFlag) ?? 0),
                position = XmlFormat.ToVector3((string) xml.Attribute(Position), ";") ?? Vector3.zero,
                rotation = XmlFormat.ToVector3((string) xml.Attribute(Rotation), ";") ?? Vector3.zero,
                zoom = (int?) xml.Attribute(Zoom) ?? 100,
                isOrthographic = (bool?) xml.Attribute(View) ?? false
            };
            return preset;
        }

        public override XElement ToXml(CameraControl.Preset value)
        {
            if (value == null)
                return null;
            // A preset with no flags set produces no element at all.
            if (value.dataFlag == CameraControl.DataFlag.None)
                return null;
            var xml = new XElement(this.XName);
            xml.Add(new XAttribute(DataFlag, (int)value.dataFlag));
            if (value.HasFlags(CameraControl.DataFlag.Position))
            {
                var position = value.position;
                xml.Add(new XAttribute(Position, XmlFormat.ToString3(position, ";")));
            }

            // All three rotation axes are written together as one triple; the flags attribute
            // written above records which axes apply.
            if (value.HasFlags(CameraControl.DataFlag.Rx | CameraControl.DataFlag.Ry | CameraControl.DataFlag.Rz))
            {
                var rotation = value.rotation;
                xml.Add(new XAttribute(Rotation, XmlFormat.ToString3(rotation, ";")));
            }

            if (value.HasFlags(CameraControl.DataFlag.Zoom))
            {
                // Zoom is rounded before writing, to match the integer read in ToObject; for
                // example 87.6 is written as 88.
                xml.Add(new XAttribute(Zoom, Mathf.Round(value.zoom)));
            }

            if (value.HasFlags(CameraControl.DataFlag.View))
            {
                xml.Add(new XAttribute(View, value.isOrthographic));
            }

            return xml;
        }
    }
}

/*
 * Holds a surface material as packed ambient, diffuse and specular colour values plus a shininess
 * value, with an index into Materials.MaterialPreset when it matches a preset. All constructors
 * except the copy constructor pass through the five-argument uint constructor, which sets the
 * diffuse alpha to 255. Setting any colour or shininess through its property resets the index to
 * -1, and ToString then reports "Custom".
 */
using System;
using System.Drawing;

namespace Vectrix3D.VxLib
{
    public class Material : ICloneable, ITypedCloneable<Material>
    {
        #region fields
        private uint ambient;
        private uint diffuse;
        private uint specular;
        private float shinyness;
        /// <summary>
        /// -1 means custom; any other value is cast back to Materials.MaterialPreset by ToString.
        /// </summary>
        private int mtrlIndex;
        #endregion

        #region constructors
        /// <summary>Copy constructor.</summary>
        public Material(Material mtrl)
        {
            ambient = mtrl.ambient;
            diffuse = mtrl.diffuse;
            specular = mtrl.specular;
            shinyness = mtrl.shinyness;
            mtrlIndex = mtrl.mtrlIndex;
        }

        /// <summary>
        /// Each 0–1 channel is scaled by 255 and truncated to a byte, so 0.5 gives 127; the zero
        /// alpha is replaced with 255 only for diffuse.
        /// </summary>
        public Material(float ar, float ag, float ab, float dr, float dg, float db, float sr, float sg, float sb, float shinyness, Materials.MaterialPreset preset)
            : this(
                ARGB.fromBytes(0, (byte)(255f * ar), (byte)(255f * ag), (byte)(255f * ab)),
                ARGB.fromBytes(0, (byte)(255f * dr), (byte)(255f * dg), (byte)(255f * db)),
                ARGB.fromBytes(0, (byte)(255f * sr), (byte)(255f * sg), (byte)(255f * sb)),
                shinyness,
                (int)preset)
        {
        }

        /// <summary>Construct a material.</summary>
        /// <param name="diffuse">The diffuse RGB colour value of the material.</param>
        public Material(Color diffuse)
            : this(0, ARGB.fromColor(diffuse), 0xFFFFFFFF, 10)
        {
        }

        public Material(uint diffuse)
            : this(0, diffuse, 0x00FFFFFF, 10)
        {
        }

        public Material(Color ambient, Color diffuse, Color specular, float shinyness)
            : this(ARGB.fromColor(ambient), ARGB.fromColor(diffuse), ARGB.fromColor(specular), shinyness, -1)
        {
        }

        public Material(uint ambient,uint diffuse,uint specular, float shinyness)
            : this(ambient, diffuse, specular, shinyness, -1)
        {
        }

        public Material(uint ambient, uint diffuse, uint specular, float shinyness, int mtrlIndex)
        {
            this.ambient = ambient;
            this.diffuse = diffuse;
            this.specular = specular;
            this.shinyness = shinyness;
            this.mtrlIndex = mtrlIndex;

            // Runs last, so diffuse always ends up opaque whatever alpha byte the caller's value
            // carried.
            Alpha = 255;
        }
        #endregion

        #region properties
        public int MaterialEnumIndex
        {
            get { return mtrlIndex; }
        }

        public uint Ambient
        {
            get { return ambient;}
            set
            {
                ambient = value;
                mtrlIndex = -1;
            }
        }

        public uint Diffuse
        {
            get { return diffuse; }
            set
            {
                diffuse = value;
                mtrlIndex = -1;
            }
        }

        public uint Specular
        {
            get { return specular; }
            set { specular = value;
                mtrlIndex = -1;
            }
        }

        public float Shinyness
        {
            get { return shinyness; }
            set { 
                shinyness = value;
                mtrlIndex = -1;
            }
        }

        public byte Alpha
        {
            get { return ARGB.getAlpha(diffuse); }
            // Changes only the alpha byte of diffuse and leaves mtrlIndex alone, so a preset
            // material keeps its preset name.
            set { diffuse = ARGB.setAlpha(diffuse, value); }
        }

        public override string ToString()
        {
            // An index of 2 prints the name of the preset with value 2, and -1 prints "Custom".
            return mtrlIndex > -1 ? ((Materials.MaterialPreset)mtrlIndex).ToString() : "Custom";
        }
        #endregion

        #region cloning
        public object Clone()
        {
            return clone();
        }

        public Material clone()
        {
            // Every field is a value type, so the clone shares no state with this material.
            return new Material(this);
        }
        #endregion
    }
}

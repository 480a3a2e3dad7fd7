/*
 * Builds Material objects from a fixed table of named presets. The enum's members are both the
 * public names and the row indices: fromPreset casts the chosen member to an int, reads that row's
 * ten values and passes the shininess column to Material scaled by 128.
 */
namespace Vectrix3D.VxLib
{
    /// <summary>
    /// Named materials, after the classic OpenGL material table.
    /// </summary>
    public static class Materials
    {
        /// <summary>
        /// The order of these members must match the order of the table's rows, since a member's
        /// integer value is the row it reads. A member added here without a matching row makes
        /// fromPreset throw an index error.
        /// </summary>
        public enum MaterialPreset
        {
            Emerald, Jade, Obsidian, Pearl, Ruby, Turquoise,
            Brass, Bronze, Chrome, Copper, Gold, Silver
        }

        // ambient rgb, diffuse rgb, specular rgb, shininess; one row per preset
        private static readonly float[,] table = {
            { 0.0215f, 0.1745f, 0.0215f,     0.07568f, 0.61424f, 0.07568f,    0.633f, 0.727811f, 0.633f,          0.6f },
            { 0.135f, 0.2225f, 0.1575f,      0.54f, 0.89f, 0.63f,             0.316228f, 0.316228f, 0.316228f,    0.1f },
            { 0.05375f, 0.05f, 0.06625f,     0.18275f, 0.17f, 0.22525f,       0.332741f, 0.328634f, 0.346435f,    0.3f },
            { 0.25f, 0.20725f, 0.20725f,     1.0f, 0.829f, 0.829f,            0.296648f, 0.296648f, 0.296648f,    0.088f },
            { 0.1745f, 0.01175f, 0.01175f,   0.61424f, 0.04136f, 0.04136f,    0.727811f, 0.626959f, 0.626959f,    0.6f },
            { 0.1f, 0.18725f, 0.1745f,       0.396f, 0.74151f, 0.69102f,      0.297254f, 0.30829f, 0.306678f,     0.1f },
            { 0.329412f, 0.223529f, 0.027451f, 0.780392f, 0.568627f, 0.113725f, 0.992157f, 0.941176f, 0.807843f, 0.21794872f },
            { 0.2125f, 0.1275f, 0.054f,      0.714f, 0.4284f, 0.18144f,       0.393548f, 0.271906f, 0.166721f,    0.2f },
            { 0.25f, 0.25f, 0.25f,           0.4f, 0.4f, 0.4f,                0.774597f, 0.774597f, 0.774597f,    0.6f },
            { 0.19125f, 0.0735f, 0.0225f,    0.7038f, 0.27048f, 0.0828f,      0.256777f, 0.137622f, 0.086014f,    0.1f },
            { 0.24725f, 0.1995f, 0.0745f,    0.75164f, 0.60648f, 0.22648f,    0.628281f, 0.555802f, 0.366065f,    0.4f },
            { 0.19225f, 0.19225f, 0.19225f,  0.50754f, 0.50754f, 0.50754f,    0.508273f, 0.508273f, 0.508273f,    0.4f }
        };

        /// <summary>A new material of the preset; its Phong exponent is the table's shininess times 128.</summary>
        public static Material fromPreset(MaterialPreset preset)
        {
            // The cast gives the member's position in the enum, for example Gold gives 10, which
            // picks the eleventh row.
            int i = (int)preset;
            // Passes nine colour components, then the shininess as a Phong exponent, for example
            // Gold's 0.4 becomes 51.2. The preset goes along as well, so the material can report
            // which table row it came from.
            return new Material(
                table[i, 0], table[i, 1], table[i, 2],
                table[i, 3], table[i, 4], table[i, 5],
                table[i, 6], table[i, 7], table[i, 8],
                table[i, 9] * 128f, preset);
        }
    }
}

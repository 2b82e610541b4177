
/*
 * Holds shared shader references: a LazyShader and several ShaderProperty names, each assigned
 * from a string literal.
 */
namespace Brineria.Game {
    public static class Shaders {
        public static readonly LazyShader TransparentDiffuse = "BELDAVIO/Transparent/Diffuse";

        public static class Property {
            public static readonly ShaderProperty
                Alpha = "_Alpha"
                , Color = "_Color"
                , MainTex = "_MainTex"
                , TintColor = "_TintColor"
            ;
        }
    }
}

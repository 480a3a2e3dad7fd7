/*
 * Checks shape properties and their bags through TypeDescriptor, the same path a property grid
 * takes. It covers merging a parent bag with a child bag, how a value and its presence state
 * affect each other, the cube map coming into being once all six sides hold an image, and option
 * edits changing the rendered scene. It also covers a child falling back to its parent's material,
 * clones owning their material and maps, and presets keeping alpha and reporting Custom after a
 * hand edit.
 */
using System.ComponentModel;
using System.Drawing;
using Vectrix3D.VxLib;
using Xunit;

namespace Vectrix3D.Tests
{
    public class PropertyTests
    {
        /// <summary>Sets an entry the way the property grid does.</summary>
        private static void set(object bag, string key, object value)
        {
            // Looks the key up among the descriptors the bag reports and sets it through the
            // descriptor, so the bag's own setter logic runs.
            TypeDescriptor.GetProperties(bag)[key].SetValue(bag, value);
        }

        private static object get(object bag, string key)
        {
            return TypeDescriptor.GetProperties(bag)[key].GetValue(bag);
        }

        [Fact]
        public void MergeTakesTheParentsPropertyOnlyWhereTheOwnOneInherits()
        {
            ShapePropertyBag parent = new ShapePropertyBag(null, null);
            parent.add(new ShapeProperty("material", new Material(Color.Gold), false, ShapeProperty.PresenceState.Present));
            parent.add(new ShapeProperty("shading", PxRenderer.ShadingType.Flat, false, ShapeProperty.PresenceState.Present));
            ShapePropertyBag own = new ShapePropertyBag(null, null);
            own.add(new ShapeProperty("material", new Material(Color.Red), false, ShapeProperty.PresenceState.Inherit));
            own.add(new ShapeProperty("shading", PxRenderer.ShadingType.Phong, false, ShapeProperty.PresenceState.Present));
            own.add(new ShapeProperty("label", "own", false, ShapeProperty.PresenceState.Inherit));

            // material is Inherit in own, so the parent's entry wins. shading is Present in own,
            // so own's entry stays. label is Inherit but the parent has no label, so own's entry
            // is kept. visibility is in neither bag, so the merge gives null.
            ShapePropertyBag merged = ShapePropertyBag.merge(parent, own);

            Assert.Same(parent["material"], merged["material"]);
            Assert.Same(own["shading"], merged["shading"]);
            Assert.Same(own["label"], merged["label"]);
            Assert.Null(merged["visibility"]);
        }

        [Fact]
        public void SettingAValueMakesItPresentUnlessItsPresenceIsNone()
        {
            ShapeProperty map = new ShapeProperty("diffusemap", null, false, ShapeProperty.PresenceState.Inherit);
            Assert.False(map.HasPresentValue);
            // Assigning a value turns Inherit into Present even when the value is null.
            // HasPresentValue stays false until the value is non-null as well.
            map.Value = null;
            Assert.Equal(ShapeProperty.PresenceState.Present, map.Presence);
            Assert.False(map.HasPresentValue);
            map.Value = "image";
            Assert.True(map.HasPresentValue);

            ShapeProperty entry = new ShapeProperty("cubemap_sides", "Sides", typeof(CubeSidePropertyBag));
            // A presence of None is kept when a value is later assigned.
            entry.Presence = ShapeProperty.PresenceState.None;
            entry.Value = "sides";
            Assert.Equal(ShapeProperty.PresenceState.None, entry.Presence);

            Shape shape = new Shape();
            // Setting the visibility to Inherit shows up as the Inherit presence on the visibility
            // entry.
            shape.Visibility = ShapeProperty.Visibility.Inherit;
            Assert.Equal(ShapeProperty.PresenceState.Inherit, shape.properties["visibility"].Presence);
        }

        [Fact]
        public void TheCubeMapAppearsOnceAllSixSidesHoldAnImage()
        {
            Shape shape = new SimpleCubeShape(10);
            // The six side images live in a nested bag, which is reached through the options bag's
            // cubemap_sides entry.
            object sides = get(shape.CubeMapOptions, "cubemap_sides");
            string[] keys = { "cubemap_xpos", "cubemap_xneg", "cubemap_ypos", "cubemap_yneg", "cubemap_zpos", "cubemap_zneg" };
            Bitmap[] images = new Bitmap[6];
            for (int i = 0; i < 6; i++)
            {
                // While fewer than six sides hold an image, the cube map has no value and its
                // filtering option cannot be edited.
                Assert.False(shape.properties["cubemap"].HasPresentValue);
                Assert.True(TypeDescriptor.GetProperties(shape.CubeMapOptions)["cubemap_filtering"].IsReadOnly);
                set(sides, keys[i], images[i] = Draw.checker(Color.FromArgb(40 * i, 0, 0), Color.White));
            }

            Assert.IsType<CubeMap>(shape.properties["cubemap"].Value);
            Assert.True(shape.properties["cubemap"].HasPresentValue);
            Assert.False(TypeDescriptor.GetProperties(shape.CubeMapOptions)["cubemap_filtering"].IsReadOnly);
            // Reading back returns the same bitmap instance. At pixel (15, 0), 15 / 4 = 3 is odd,
            // so the expected white shows that the caller's image was left unchanged.
            Assert.Same(images[2], get(sides, "cubemap_ypos"));
            Assert.Equal(Color.White.ToArgb(), images[2].GetPixel(15, 0).ToArgb());

            // a reflection halfway between the right and the upper side reads one of them
            uint[] colours = new uint[6];
            // Every side is one solid colour, and its red channel is 40 times the side's index, so
            // any texel read tells which side it came from.
            Bitmap[] solid = new Bitmap[6];
            for (int i = 0; i < 6; i++)
            {
                colours[i] = ARGB.fromColor(Color.FromArgb(40 * i, 100, 0));
                solid[i] = MapRegistry.register(Draw.checker(ARGB.toColor(colours[i]), ARGB.toColor(colours[i])));
            }
            CubeMap cube = new CubeMap(solid);
            cube.beginRead();
            // (1, 1, 0) lies exactly on the edge between +x and +y, so either side's colour is
            // accepted.
            Assert.Contains(cube.read(new Vectorf4d(1, 1, 0)), new[] { colours[0], colours[2] });
            cube.endRead();
        }

        [Fact]
        public void OptionsEditedThroughTheGridChangeWhatIsDrawn()
        {
            Hello3dWorld scene = new Hello3dWorld();
            Shape mickey = scene.Items[0];
            // Each row holds the bag to edit, the key, the new value and the shading to render
            // with. A null shading means the centre pixel must not change, and any other value
            // means it must change.
            object[][] edits = {
                new object[] { mickey.MaterialOptions, "material_presence", ShapeProperty.PresenceState.Present, null },
                new object[] { mickey.MaterialOptions, "material_diffuse", Color.Red, PxRenderer.ShadingType.Gouraud },
                new object[] { mickey.MaterialOptions, "material_preset", Materials.MaterialPreset.Gold, PxRenderer.ShadingType.Gouraud },
                new object[] { mickey.MaterialOptions, "material_alpha", (byte)100, PxRenderer.ShadingType.Gouraud },
                new object[] { mickey.DiffuseMapOptions, "diffusemap_img", Draw.checker(Color.Red, Color.Yellow), PxRenderer.ShadingType.Gouraud },
                new object[] { mickey.DiffuseMapOptions, "diffusemap_presence", ShapeProperty.PresenceState.Inherit, PxRenderer.ShadingType.Gouraud },
                new object[] { mickey.AlphaMapOptions, "alphamap_img", Draw.checker(Color.Black, Color.Black), PxRenderer.ShadingType.Gouraud },
                new object[] { mickey.AlphaMapOptions, "alphamap_presence", ShapeProperty.PresenceState.Inherit, PxRenderer.ShadingType.Phong },
                new object[] { mickey.BumpMapOptions, "bumpmap_img", Draw.checker(Color.Red, Color.Blue), PxRenderer.ShadingType.Phong },
            };
            foreach (object[] edit in edits)
            {
                // Rows with a null shading are rendered with Gouraud.
                PxRenderer.ShadingType shading = (PxRenderer.ShadingType)(edit[3] ?? PxRenderer.ShadingType.Gouraud);
                Color before = Draw.centre(scene, shading);
                set(edit[0], (string)edit[1], edit[2]);
                if (edit[3] == null)
                    Assert.Equal(before, Draw.centre(scene, shading));
                else
                    Assert.True(before != Draw.centre(scene, shading), (string)edit[1]);
            }

            object sides = get(mickey.CubeMapOptions, "cubemap_sides");
            // The sum adds up every channel of every pixel. All-black cube map sides must lower it
            // when drawn with Phong shading.
            long plain = Draw.sum(Draw.image(scene, PxRenderer.ShadingType.Phong));
            foreach (string key in new[] { "cubemap_xpos", "cubemap_xneg", "cubemap_ypos", "cubemap_yneg", "cubemap_zpos", "cubemap_zneg" })
                set(sides, key, Draw.checker(Color.Black, Color.Black));
            Assert.True(Draw.sum(Draw.image(scene, PxRenderer.ShadingType.Phong)) < plain, "black sides darken the highlights");
        }

        [Fact]
        public void AChildUsesItsParentsMaterialOnlyWhileItInherits()
        {
            Hello3dWorld scene = new Hello3dWorld();
            Shape ear = scene.Items[0][0];
            // Tracking the selected ear keeps it at the centre pixel, so the colour sampled there
            // is the ear's own.
            scene.TrackItem = true;
            scene.SelectedItem = ear;
            Color blue = Draw.centre(scene);

            set(scene.Items[0].MaterialOptions, "material_preset", Materials.MaterialPreset.Gold);
            Color gold = Draw.centre(scene);
            Assert.True(gold.R > gold.B, gold.ToString());

            set(ear.MaterialOptions, "material_presence", ShapeProperty.PresenceState.Present);
            Assert.Equal(blue, Draw.centre(scene));
        }

        [Fact]
        public void ACloneOwnsItsMaterialAndMaps()
        {
            Shape shape = new SimpleCubeShape(10);
            set(shape.DiffuseMapOptions, "diffusemap_img", Draw.checker(Color.Red, Color.Yellow));
            Shape copy = shape.clone();

            set(copy.MaterialOptions, "material_diffuse", Color.Red);
            Assert.Equal(ARGB.fromColor(Color.RoyalBlue), ((Material)shape.properties["material"].Value).Diffuse);
            Assert.NotSame(shape.properties["diffusemap"].Value, copy.properties["diffusemap"].Value);

            // Disposing the copy must not free the source's map, which must still read red at that
            // coordinate.
            copy.Dispose();
            DiffuseMap map = (DiffuseMap)shape.properties["diffusemap"].Value;
            map.beginRead();
            Assert.Equal(ARGB.fromColor(Color.Red), map.read(0.1f, 0.9f));
            map.endRead();
        }

        [Fact]
        public void APresetComesFromTheTableAndKeepsTheAlpha()
        {
            // Gold's table shininess 0.4 becomes the exponent 0.4 * 128 = 51.2, and a preset's
            // alpha is 255.
            Material gold = Materials.fromPreset(Materials.MaterialPreset.Gold);
            Assert.Equal((int)Materials.MaterialPreset.Gold, gold.MaterialEnumIndex);
            Assert.Equal(0.4f * 128, gold.Shinyness, 3);
            Assert.Equal(255, gold.Alpha);

            Shape shape = new SimpleCubeShape(10);
            set(shape.MaterialOptions, "material_alpha", (byte)70);
            set(shape.MaterialOptions, "material_preset", Materials.MaterialPreset.Ruby);
            // Choosing a preset keeps the alpha set before it.
            Assert.Equal((byte)70, get(shape.MaterialOptions, "material_alpha"));
            Assert.Equal("Ruby", shape.MaterialOptions.ToString());
            set(shape.MaterialOptions, "material_shinyness", 5);
            Assert.Equal("Custom", shape.MaterialOptions.ToString());
            Assert.Null(get(shape.MaterialOptions, "material_preset"));
        }
    }
}

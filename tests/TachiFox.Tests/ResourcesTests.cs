/*
 * Checks three resource classes by reflection. For each class it reads the static ResourceManager
 * and requires a French resource set. It then sets the class's Culture to the invariant culture,
 * so each property getter returns the neutral value, which the messages call German. Every
 * property must return a non-empty neutral value, and each string property must also have a
 * non-empty French entry under the same name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace TachiFox.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryDesignerNameHasAGermanAndAFrenchValue()
        {
            Assembly program = typeof(TachiFox.Properties.Resources).Assembly;
            foreach (string typeName in new[] { "TachiFox.Properties.Resources", "TachiFox.Properties.Resx.TFPro.TFProUIStrings", "TachiFox.Properties.Resx.TFPro.TFProValidationStrings" })
            {
                Type type = program.GetType(typeName, true);
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
                ResourceManager manager = (ResourceManager)type.GetProperty("ResourceManager", flags).GetValue(null);
                // The last argument, false, stops fallback to parent cultures. A missing French
                // satellite therefore gives null instead of the neutral set, and the assertion
                // catches it.
                ResourceSet french = manager.GetResourceSet(new CultureInfo("fr"), true, false);
                Assert.True(french != null, typeName + ": no French satellite");
                type.GetProperty("Culture", flags).SetValue(null, CultureInfo.InvariantCulture);

                foreach (PropertyInfo property in type.GetProperties(flags).Where(p => p.Name != "ResourceManager" && p.Name != "Culture"))
                {
                    object german = property.GetValue(null);
                    Assert.True(german != null && !"".Equals(german), typeName + "." + property.Name + " has no German value");
                    if (property.PropertyType == typeof(string))
                    {
                        Assert.False(string.IsNullOrEmpty(french.GetString(property.Name)), typeName + "." + property.Name + " has no French value");
                    }
                }
            }
        }
    }
}

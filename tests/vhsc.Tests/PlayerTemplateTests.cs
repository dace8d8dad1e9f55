using Xunit;

namespace vhsc.Tests;

public class PlayerTemplateTests
{
    [Fact]
    public void TemplateJsonReadsIntoPlayerTemplate()
    {
        const string json = @"{""skills"":{""Swords"":12.5,""Run"":3},""items"":{""Wood"":20,""Stone"":5},
            ""spawn"":[{""x"":1,""y"":32,""z"":-7},{""x"":-250,""y"":40,""z"":90}]}";

        var template = fastJSON.JSON.ToObject<PlayerTemplate>(json);

        Assert.Equal(12.5f, template.skills["Swords"]);
        Assert.Equal(3f, template.skills["Run"]);
        Assert.Equal(20, template.items["Wood"]);
        Assert.Equal(5, template.items["Stone"]);
        // Spawn points are compared in order as (x, y, z) tuples.
        Assert.Equal(new[] { (1, 32, -7), (-250, 40, 90) }, template.spawn.Select(p => (p.x, p.y, p.z)));
    }
}

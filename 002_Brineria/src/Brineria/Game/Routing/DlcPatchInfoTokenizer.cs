/*
 * Tokenizes the patch's pack through the context, then adds config_path, made of the pack name, a
 * dot and the file name, so "base" and "items.json" give "base.items.json".
 */
using Project.Game.DLC;
using Brineria.MVCS.Routing;
using BRARIMEX.IO;

namespace Brineria.Game.Routing
{
    public class DlcPatchInfoTokenizer : Tokenizer<DlcPatchInfo>
    {
        public override void Tokenize(ITokenizationContext context, DlcPatchInfo value, IRouteValues tokens)
        {
            context.Tokenize(value.pack, tokens);

            using (MemoryWriter writer = MemoryWriter.Get())
            {
                writer.Write(value.pack.name);
                writer.Write('.');
                writer.Write(value.file.filename);

                tokens[GameTokens.CONFIG_PATH] = writer.ToString();
            }
        }
    }
}

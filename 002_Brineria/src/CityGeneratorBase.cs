/*
 * Base for city generators: subclasses fill a PlayerSave and resolve the protected deferred, which
 * callers observe through Complete.
 */
using Brineria.Game;
using Promises;

public abstract class CityGeneratorBase {
    public abstract void FillPlayerSave(PlayerSave save);

    protected Deferred completeDeferred;
    public IPromise Complete { get { return completeDeferred; } }

    protected CityGeneratorBase() {
        completeDeferred = new Deferred();
    }
}

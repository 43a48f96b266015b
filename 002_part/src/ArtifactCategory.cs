/// <summary>
/// Holds the artifacts of one category, building each from a HashObject, and hands them out live,
/// sorted in place or copied into a UnityScript array in list order.
/// </summary>
[System.Serializable]
public class ArtifactCategory {
    public int category = 0;
    public string iconName = null;

    private System.Collections.Generic.List<Artifact>
        artifactList;

    public ArtifactCategory () {
        artifactList =
            new System.Collections.Generic.List<Artifact>();
    }

    public virtual bool
    AddArtifact (HashObject data) {
        // Each call wraps the data in a new Artifact, so adding the same data twice yields two
        // entries; the result is false in every case.
        Artifact artifact = new Artifact ();
        artifact.initArtifact (data);
        artifactList.Add (artifact);
        return false;
    }

    public virtual System.Collections.IEnumerable Artifacts () {
        // Returns the backing list itself, so callers see later additions and sorts.
        return artifactList;
    }

    public virtual void Sort () {
        // Uses Artifact's default ordering; List.Sort throws if Artifact defines none.
        artifactList.Sort ();
    }

    public virtual UnityScript.Lang.Array ToArray () {
        UnityScript.Lang.Array result =
            new UnityScript.Lang.Array ();
        Artifact artifact = null;
        System.Collections.IEnumerator enumerator =
            UnityScript.Lang.UnityRuntimeServices.GetEnumerator (artifactList);
        while (enumerator.MoveNext ()) {
            object current = enumerator.Current;
            // Null entries also fail this check and take the coercion path.
            if (! (current is Artifact)) {
		current =
                    Boo.Lang.Runtime.RuntimeServices.Coerce (current,
                                                             typeof (Artifact));
            }
            artifact = (Artifact)current;
            result.Push (artifact);
            UnityScript.Lang.UnityRuntimeServices.Update (enumerator, artifact);
        }
        return result;
    }
}

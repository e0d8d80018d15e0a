using UnityEngine;

/// <summary>
/// Plays the animations of an anim def on its object: advances the one playing each frame at its
/// speed, fires its tags to the responder as their time comes, then its loop or end tag.
/// </summary>
public class FAnimRunner : MonoBehaviour
{
    protected FAnimState mState;

    public FAnimDef AnimDef { get; set; }
    public IAnimTagResponder TagResponder { get; set; }

    /// <summary>
    /// The speed of the animation playing; a new one starts at the speed it is played with.
    /// </summary>
    public float Speed
    {
        get { return mState != null ? mState.Speed : 0f; }
        set
        {
            if (mState != null)
            {
                mState.Speed = value;
            }
        }
    }

    public FAnimState PlayAnim(int animType, int optionalAnimEntryIndex, float animSpeed, int actionID, bool recursive)
    {
        if (AnimDef == null)
        {
            return null;
        }
        FAnimEntry entry = AnimDef.SelectForType(animType, optionalAnimEntryIndex);
        if (entry == null)
        {
            return null;
        }
        mState = new FAnimState(entry, actionID, animSpeed);
        Animation animation = recursive ? GetComponentInChildren<Animation>() : GetComponent<Animation>();
        if (animation != null)
        {
            animation.Play(entry.Name);
        }
        return mState;
    }

    public int GetCurrentAnimTypeID()
    {
        return mState != null ? mState.Entry.Type : -1;
    }

    public int GetCurrentAnimActionID()
    {
        return mState != null ? mState.ActionID : -1;
    }

    public void SetCurrentAnimActionID(int actionID)
    {
        if (mState != null)
        {
            mState.ActionID = actionID;
        }
    }

    public float GetCurrentAnimDuration()
    {
        return mState != null ? mState.Duration : 0f;
    }

    void Update()
    {
        FAnimState state = mState;
        if (state == null || state.Finished)
        {
            return;
        }
        state.Time += Time.deltaTime * state.Speed;
        FAnimEntry entry = state.Entry;
        // A responder may start another animation from a tag; the old one then stops here.
        while (state.NextTag < entry.Tags.Count && entry.Tags[state.NextTag].Time * entry.Length <= state.Time)
        {
            FAnimTag tag = entry.Tags[state.NextTag++];
            if (TagResponder != null)
            {
                TagResponder.FireTag(tag);
            }
            if (mState != state)
            {
                return;
            }
        }
        if (state.Time < entry.Length)
        {
            return;
        }
        if (entry.Loop)
        {
            state.Time -= entry.Length;
            state.NextTag = 0;
            if (TagResponder != null)
            {
                TagResponder.FireLoopTag(state.ActionID);
            }
        }
        else
        {
            state.Finished = true;
            if (TagResponder != null)
            {
                TagResponder.FireEndTag(state.ActionID);
            }
        }
    }
}

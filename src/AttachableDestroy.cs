/*
 * Notifies every listed creator about the arriving object, then destroys the object's GameObject.
 */
using UnityEngine;

public class AttachableDestroy : Attachable {
        public Creator[] creatorsToNotify;

	override public void Attach( Transform obj ) {
                foreach(Creator c in creatorsToNotify){
			c.NotifyDestroy(obj);
		}

		Destroy( obj.gameObject );
	}
}

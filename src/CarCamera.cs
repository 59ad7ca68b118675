using UnityEngine;

/// <summary>
/// Chase camera with views 0 and 1 behind the car, 2 parented to an in-car node, and 999 left alone
/// for outside code to drive.
/// </summary>
public class CarCamera : MonoBehaviour {
	public Transform target;
	public LayerMask ignoreLayers = -1;
	public Vector3 rotate;
	float height = 2.9f;
	float smooth = 0.84f;
	float yVelocity = 0.0f;
	float zLean = 0.0f;
	Rigidbody myBody;
	
	int camType;
	int oldCamType;
	
	float speedFactor;
	float time1;
	float time2;
	float t;
	float t1;
	
	float wobble1;
	float wobble2;
	bool wobbleCam;
	Vector3 offset;
	
	Transform camNode;
	bool inCar;
	Vector3 position;
	float currentDistance;
	float yAngle;
	Vector3 newRot;
	float rollAngle;
	
	float camSwitchTime;
	bool switchCam = false;
	
	void Start() {
		if (myBody != null) {
			myBody = target.root.rigidbody;
		}

		camType = 0;
		oldCamType = camType;
		camSwitchTime = Time.time;
		
		float[] layerDistance = new float[32]{0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 350f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f};
		camera.layerCullDistances = layerDistance;
		
		
		
	}
	
	
	public void setCamType(int aType) {
		
		camType = aType;
	}
	
	public void setTarget(Transform targ) {
		target = targ;
		myBody = target.root.rigidbody;
		
	
	}
	
	public Transform FindNode(string aName) {
		
		foreach (Transform child in target) {
			if (child.gameObject.name == aName) {
				
				camNode = child;
			}
		}
		
		if (camNode == null) {
			Debug.Log("NULL CAMNODE!!!!");
			Debug.Break();
		}

		
		return camNode;
	}

	public void nextCamera() {
		
		// Switches closer than half a second apart are ignored.
		if (camSwitchTime + 0.5f > Time.time) return;
		
		camSwitchTime = Time.time;
		camType++;
		// Cycling only visits views 0 to 2; other values must come through setCamType.
		if (camType > 2) camType = 0;
		
		Debug.Log("CAM=" + camType);
		switchCam = true;
	}
	
	
	void FixedUpdate () {
		
		// Returns before touching target, so outside code may null the target while in this mode.
		if (camType == 999) return;
		myBody = target.rigidbody;
		
		if (wobbleCam == true) {
			time1 = time1 + Mathf.Sin(t*0.01f - 0.5f);
			wobble1 = Mathf.Sin(time1*0.01f);
			
			t1++;
			
			time2 += Mathf.Sin(t1*0.02f - 0.2f);
			wobble2 = Mathf.Sin(time2*0.1f);
			
			offset.x = 0.0f;
			offset.y = wobble2*0.04f;
			offset.z = wobble2*0.01f;
		}
		else {
			offset.x = 0.0f;
			offset.y = 0.0f;
			offset.z = 0.0f;
		}
		
		// The camera node is looked up again only after a switch or while none is set, not every
		// step.
		if ((switchCam == true) || (camNode == null)) {
			switch (camType) {
			case 0:
				camNode = FindNode("behindCarNode1");
				break;
			case 1:
				camNode = FindNode("behindCarNode1");
				break;
			case 2:
				camNode = FindNode("inCarNode");
				transform.position = camNode.position;
				transform.rotation = camNode.rotation;
				transform.parent = camNode;
				break;
			case 3:
				camNode = FindNode("behindCarNode1");
				break;
			}
			// Chase views unparent so they move freely instead of following the in-car node.
			if (camType != 2) transform.parent = null;
			
		}
		
	

		switch(camType) {
		case 0:
			height = 2.7f;
			smooth = 0.8f;
			
			// Speed maps to 0..1 over 0 to 50; at 25 the factor is 0.5, giving a field of view of
			// 57.5 and a distance of 6.75.
			speedFactor = Mathf.Clamp01(myBody.velocity.magnitude / 50.0f);
			
			camera.fieldOfView = Mathf.Lerp(55f, 60f, speedFactor);
			currentDistance = Mathf.Lerp(8f, 5.5f, speedFactor);
			
			// Only yaw is damped, so the camera trails the car's heading through turns while
			// height stays fixed above the node.
			yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, camNode.eulerAngles.y, ref yVelocity, smooth);
			position = camNode.position;
			position += Quaternion.Euler(0, yAngle, 0) * new Vector3(0.0f, 0.0f, -currentDistance);
			position.y =  camNode.position.y + height;
			transform.position = position;
			
			transform.LookAt(target.position + offset);
			transform.Rotate(rotate);

			newRot = transform.eulerAngles;
			rollAngle = myBody.angularVelocity.y * 5.0f;
			
			
			
			// Roll follows yaw rate times 5; at 14 or more in either direction the roll from the
			// previous step is kept rather than tipping further.
			if (Mathf.Abs(rollAngle) < 70.0f) newRot.z = rollAngle; 
			transform.eulerAngles = newRot;
			transform.Rotate(new Vector3(1.0f, 0f, 0.0f));
			
			break;
		
		case 1:
			height = 2.7f;
			smooth = 0.82f;
			
			speedFactor = Mathf.Clamp01(myBody.velocity.magnitude / 50.0f);
			
			camera.fieldOfView = Mathf.Lerp(60f, 70f, speedFactor);
			currentDistance = Mathf.Lerp(6.5f, 4.8f, speedFactor);
			
			yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, camNode.eulerAngles.y, ref yVelocity, smooth);
			position = camNode.position;
			position += Quaternion.Euler(0, yAngle, 0) * new Vector3(0.0f, 0.0f, -currentDistance);
			position.y =  camNode.position.y + height;
			transform.position = position;
			transform.LookAt(target.position + offset);
			transform.Rotate(new Vector3(-20f, 0f, 0.0f));
			newRot = transform.eulerAngles;
			
			rollAngle = myBody.angularVelocity.y * 5.0f;
			if (Mathf.Abs(rollAngle) < 70.0f) newRot.z = rollAngle; 
			transform.eulerAngles = newRot;
						break;
		
		case 2:
			camera.fieldOfView = 56f;
			break;
		
		case 3:

			transform.position = camNode.position;
			transform.LookAt(target);
			transform.Rotate(wobble1*0.4f, wobble2*0.04f, wobble1);
			break;
		
		case 4:
			transform.position = camNode.position+ new Vector3(15.0f, 15.0f, 15.0f);
			transform.LookAt(camNode);

			break;
		
		case 5:
			transform.LookAt(camNode);
			break;
		
		case 999:	//do nothing here (outside code is in charge)
			break;
			
		}

		

		
		// oldCamType records the view used on this step.
		oldCamType = camType;
		
		
		

	}
}

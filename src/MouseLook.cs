/*
 * Free-look controller: mouse axes rotate the transform and WASD moves it along its own forward
 * and right axes at speed units per second. Yaw is unclamped, while pitch is accumulated in
 * rotationY and clamped.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour {
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;	
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;	
	public float minimumX = -360F;
	public float maximumX = 360F;	
	public float minimumY = -60F;
	public float maximumY = 60F;	
	float rotationY = 0F;
	public float speed = 10.0f;
	
	Vector3 movingVelocity = Vector2.zero;

	void Update ()
	{
		// Yaw adds the mouse delta to the current euler y; pitch is negated so moving the mouse up
		// tilts upward.
		if (axes == RotationAxes.MouseXAndY) {
			float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;			
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);			
			transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
		}
		else if (axes == RotationAxes.MouseX) {
			transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
		}
		else {
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);			
			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
		}
		
		// Key-down sets an axis direction, and key-up clears it only if it still points that way.
		// Holding D then pressing A moves left, and releasing D keeps that leftward motion.
		if (Input.GetKeyDown(KeyCode.D))
		{
			movingVelocity.x = 1;
		}
		
		if (Input.GetKeyDown(KeyCode.A))
		{
			movingVelocity.x = -1;
		}
		
		if (Input.GetKeyDown(KeyCode.W))
		{
			movingVelocity.z = 1;
		}
		
		if (Input.GetKeyDown(KeyCode.S))
		{
			movingVelocity.z = -1;
		}
		
		if (Input.GetKeyUp(KeyCode.D) && movingVelocity.x > 0)
		{
			movingVelocity.x = 0;
		}
		
		if (Input.GetKeyUp(KeyCode.A) && movingVelocity.x < 0)
		{
			movingVelocity.x = 0;
		}
		
		if (Input.GetKeyUp(KeyCode.W) && movingVelocity.z > 0)
		{
			movingVelocity.z = 0;
		}
		
		if (Input.GetKeyUp(KeyCode.S) && movingVelocity.z < 0)
		{
			movingVelocity.z = 0;
		}
		
		// Normalised so diagonal movement is no faster than movement along one axis.
		movingVelocity.Normalize();
		
		transform.position += transform.forward * Time.deltaTime * speed * movingVelocity.z +
		                      transform.right * Time.deltaTime * speed * movingVelocity.x;
	}
	
	void Start ()
	{		
		// Stops physics from turning a rigidbody, leaving rotation to this script.
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
	}
}

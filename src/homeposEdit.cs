/*
 * Each frame, arrow keys nudge the ball marker, D switches between two layout modes, and every
 * player in playerList is then placed from the ball position. Each player's homeposUnit supplies
 * its home spot (basePos) and its column and row indices (xUid, zUid). The player is pulled toward
 * the ball by a fraction of the offset, then shifted and scaled by row rules, and written to its
 * localPosition. basePos is set in that component's Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class homeposEdit : MonoBehaviour {
		public GameObject BallPre;
		public List<GameObject> playerList = new List<GameObject>();
		Vector3 ballPos = Vector3.zero;
		Vector3 adjustPos = Vector3.zero;
		float xChange = 1;
		float zChange = 1;
		float xDiscount;
		float zDiscount;
		homeposUnit singleUnit;
		float balltoGoal;
		/// <summary>
		/// Holds 1 or 2; D flips it, and only the matching loop below runs.
		/// </summary>
		int attackMode = 1;
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
				
								ballPos = BallPre.transform.localPosition;
					// Every arrow branch offsets the same position read above, so when opposite
					// keys are held together the later branch wins rather than cancelling.
					if (Input.GetKey (KeyCode.LeftArrow)) {
						BallPre.transform.localPosition = ballPos + BallPre.transform.forward * (-0.2f);
					}
					if (Input.GetKey (KeyCode.RightArrow)) {
						BallPre.transform.localPosition = ballPos + BallPre.transform.forward * (0.2f);
					}
					if (Input.GetKey (KeyCode.UpArrow)) {
						BallPre.transform.localPosition = ballPos + BallPre.transform.right * (-0.2f);
					}
					if (Input.GetKey (KeyCode.DownArrow)) {
						BallPre.transform.localPosition = ballPos + BallPre.transform.right * (0.2f);
					}
		
					if (Input.GetKeyDown (KeyCode.D)) {
						if(attackMode==1)attackMode = 2;else attackMode = 1;
					}

					// Re-read after the moves so this frame's layout uses the new ball position.
					ballPos = BallPre.transform.localPosition;
			
			if(attackMode==1)
			{
				for (int i = 0; i<playerList.Count; i++)
				{
								singleUnit = playerList[i].GetComponent<homeposUnit>();
								adjustPos = singleUnit.basePos;
								xDiscount=ballPos.x-adjustPos.x;
								zDiscount=ballPos.z-adjustPos.z;
								// Example: basePos.x -28 with the ball at x 7 gives xDiscount 35,
								// so the player moves 10 toward the ball, to -18.
								adjustPos = adjustPos + new Vector3(xDiscount/3.5f,0,zDiscount/2.6f);
								xChange = 1.06f;
								zChange = 1f;
								
								// With the ball below z 10, rows above 2 are compressed in z and
								// the rest in x by the final scaling; rows 2 and up also give back
								// 12% of the x offset.
								if(ballPos.z<10)
								{
									if(singleUnit.zUid>2)
									zChange=0.8f;else xChange = 0.8f;
									
										if(singleUnit.zUid>=2)
										adjustPos = new Vector3(adjustPos.x-xDiscount*0.12f,0,adjustPos.z);
								}
								else
								{
										xChange = 1.07f;
										if(singleUnit.zUid>=2)
										{
												if(singleUnit.zUid==2)
												adjustPos = new Vector3(adjustPos.x-xDiscount*0.12f,0,adjustPos.z+(ballPos.z)/2.2f);
												if(singleUnit.zUid==3)
												adjustPos = new Vector3(adjustPos.x-xDiscount*0.12f,0,adjustPos.z+(ballPos.z)/3.2f);

												if(singleUnit.zUid==4)
												{
														// The distance from the ball to z 100, floored at
														// 75, becomes an x multiplier: a ball at z 40 gives
														// 60, clamped to 75, so x shrinks to 75%.
														balltoGoal = 100-ballPos.z;
														if(balltoGoal<75)balltoGoal = 75;
														adjustPos = new Vector3(adjustPos.x*balltoGoal*0.01f,0,adjustPos.z+(ballPos.z)/5.0f);
												}
												
												if(singleUnit.zUid==5)
												adjustPos = new Vector3(adjustPos.x-xDiscount*0.12f,0,adjustPos.z+(ballPos.z)/9.8f);

												if(singleUnit.zUid==6)
												{
														balltoGoal = 100-ballPos.z;
														if(balltoGoal<55)balltoGoal = 55;
														adjustPos = new Vector3(adjustPos.x*balltoGoal*0.01f,0,adjustPos.z-(ballPos.z)/28.00f);
												}
										}
										else
										adjustPos = new Vector3(adjustPos.x*0.7f,0,adjustPos.z-(ballPos.z)/16.0f);
								}
								
								adjustPos = new Vector3(adjustPos.x*xChange,0,adjustPos.z*zChange);
								playerList[i].transform.localPosition = adjustPos;
								
			
				}
			
			}

			if(attackMode==2)
			{
				for (int i = 0; i<playerList.Count; i++)
				{
								singleUnit = playerList[i].GetComponent<homeposUnit>();
								adjustPos = singleUnit.basePos;
								xDiscount=ballPos.x-adjustPos.x;
								zDiscount=ballPos.z-adjustPos.z;
								// For each row from 1 to 6 the z computed here is replaced below:
								// rows 1-4 take it from ballmovetoGoal, and rows 5-6 take it from
								// the ball z.
								adjustPos = adjustPos + new Vector3(xDiscount/3.5f,0,zDiscount/1.8f);
								xChange = 1.00f;
								zChange = 1f;

								
								// Maps ball z to a shared depth line: 2 above z 20, then falling
								// 0.58 per unit below that (a ball at 0 gives -9.6), held at -29.9
								// between -35 and -42, then on a shifted slope.
								float ballmovetoGoal=ballPos.z;
								if(ballPos.z>20)
								ballmovetoGoal=2;
								if(ballPos.z<20 && ballPos.z>-35)
								ballmovetoGoal=2-(20-ballPos.z)*(11.6f/20);
								if(ballPos.z<-35 && ballPos.z>-42)
								ballmovetoGoal=-29.9f;
								if(ballPos.z<-42)
								ballmovetoGoal=2-(18-ballPos.z)*(11.6f/20);

								// Distance of the column from column 3: xUid 1 gives 2 and xUid 3
								// gives 0.
								float horixMove = Mathf.Abs(singleUnit.xUid-3.0f);
								if(singleUnit.zUid<5)
								xChange = 0.8f;
								
								if(singleUnit.zUid==1){
								if(ballPos.z<-20)
								ballmovetoGoal-=ballmovetoGoal*0.11f;
								adjustPos = new Vector3(adjustPos.x*(0.7f+horixMove*0.18f)+xDiscount*0.22f,0,ballmovetoGoal-16.0f);
								}

								
								if(singleUnit.zUid==2)
								{
										if(ballPos.z<-20)
										{
											ballmovetoGoal-=ballmovetoGoal*0.11f;
											if(horixMove<1.2f)horixMove = 1.2f;
										}
											// When horixMove is 2, the factor (2-horixMove)
											// cancels the ball-x term; the 1.2 floor above applies
											// only when the ball is deep.
											adjustPos = new Vector3(adjustPos.x*(1+horixMove*0.1f)+xDiscount*0.16f*(2-horixMove),0,ballmovetoGoal-(9.0f+horixMove*3.2f));
								}
								
								if(singleUnit.zUid==3)
								{
								if(ballPos.z<-20)
								ballmovetoGoal+=ballmovetoGoal*0.08f;
								adjustPos = new Vector3(adjustPos.x*(0.7f+horixMove*0.18f)+xDiscount*0.22f,0,ballmovetoGoal-4.0f);
								}
								
								
								if(singleUnit.zUid==4)
								{
										if(ballPos.z<-20)
										{
											ballmovetoGoal+=ballmovetoGoal*0.05f;
											if(horixMove<1.2f)horixMove = 1.2f;
										}
								adjustPos = new Vector3(adjustPos.x*(1+horixMove*0.1f)+xDiscount*0.16f*(2-horixMove),0,ballmovetoGoal-(horixMove*3.2f-3));
								}
								
								if(singleUnit.zUid==5)
								{
								// The ball z is damped when negative and capped at 30; a ball at
								// -10 puts row 5 at -9.
								ballmovetoGoal=ballPos.z;
								if(ballPos.z<0)
								ballmovetoGoal*=0.6f;
								
								if(ballPos.z>30)
								ballmovetoGoal=30;
								
								adjustPos = new Vector3(adjustPos.x*0.9f,0,ballmovetoGoal-3.0f);
								}
								
								if(singleUnit.zUid==6)
								{
								ballmovetoGoal=ballPos.z;
								if(ballPos.z<0)
								ballmovetoGoal*=0.3f;
								
								if(ballPos.z>30)
								ballmovetoGoal=30;
								
								adjustPos = new Vector3(adjustPos.x,0,ballmovetoGoal+2.0f);
								}
								

								
								// In this mode only xChange varies (0.8 for rows below 5), and
								// zChange stays 1.
								adjustPos = new Vector3(adjustPos.x*xChange,0,adjustPos.z*zChange);
								playerList[i].transform.localPosition = adjustPos;
								
								
				}
			
			}

			
	
			
		
		}
}

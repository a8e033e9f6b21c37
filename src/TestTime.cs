/*
 * A button computes the whole-day gap between two fixed dates and prints it to the console.
 */
using UnityEngine;
using System;

public class TestTime : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnGUI(){
		if(GUILayout.Button("ShowTime")){
			DateTime productionDate = new DateTime(2015, 8, 22);
			DateTime expireDate = new DateTime(2015, 10, 22);
			// The later date is passed as the start, so the printed gap is negative.
			print(DateDiff(expireDate,productionDate));
		}
	}

	static int DateDiff(DateTime dateStart , DateTime dateEnd)
	{
		
		// The round trip through the short date string drops the time of day, so only calendar
		// days count. Parsing uses the current culture's date format.
		DateTime startDay= System.Convert.ToDateTime(dateStart.ToShortDateString());  
		DateTime endDay= System.Convert.ToDateTime(dateEnd.ToShortDateString());  
		return endDay.Subtract(startDay).Days;  
		
	} 
}

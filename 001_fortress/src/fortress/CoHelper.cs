/*
 * Lets code that is not a MonoBehaviour start coroutines. The first instance to run Awake becomes
 * Instance, which is null before then, and coroutines started through it run on that component.
 */
using UnityEngine;
using System.Collections;

namespace fortress
{
	public class CoHelper : MonoBehaviour
    {
        static CoHelper _instance;
        public static CoHelper Instance
        {
            get { return _instance; }
        }


        void Awake()
        {
            if (CoHelper._instance == null)
            {
                CoHelper._instance = this;
            }
        }


        public Coroutine StartCo(IEnumerator task)
        {
            return StartCoroutine(task);
        }
	}
}

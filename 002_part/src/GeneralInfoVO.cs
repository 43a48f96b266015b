using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

public class GeneralInfoVO
{
}

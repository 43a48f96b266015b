/*
 * A list row that draws a divider line and, for its assigned ArmSkill, builds one TargetLabel per
 * target id from GearManager. Assigning Skill rebuilds these labels: the old ones are destroyed,
 * the list is cleared, and clones of the template are stacked 32 px apart. Init must run before
 * Skill is set, because it creates the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class InformationItem : ListItem
{
	public Label line;

	public TargetLabel target;
	
	public ArmSkillLabel skilllabel;
	
	public Label attack;
	
	private ArmSkill skill;

	private List<TargetLabel> targetlabels;

	private List<Label> attacks;

	public virtual ArmSkill Skill
	{
		get
		{
			return this.skill;
		}
		set
		{
			this.skill = value;
			OnChanged(this.skill);
		}
		
	}
	

	
    private void OnChanged (ArmSkill skill)
    {
     	CreateTargets(skill);
    }
    
    
 	 private void CreateTargets(ArmSkill skill)
    {
    	// A null skill or a null id array leaves the previous labels in place.
    	if(null == skill)
    		return;
    	
       	int[]ids = GearManager.Instance ().GetTargets (skill);
       	if(null == ids)
       		return;
       	
       	int len = ids.Length;
       	
       	DestroyResource();
       	targetlabels.Clear();    	
    	
    	for (int i = 0; i < len; i++)
    	{
    		TargetLabel target = (TargetLabel)TargetLabel.Instantiate(this.target);
    		targetlabels.Add(target);
    		
            // Rows start at y 20 and step by 32, so the third target (i = 2) sits at y 84.
            target.rect = new Rect (150f, (float)(20 + i * 32), 115f, 38f);
            target.Init ();
            target.DrawName = true;
            target.ID = ids[i];
    	}
    }
	
	public override void Init()
	{
		this.line.Init ();
		this.line.rect.x 		= 0;
		this.line.rect.height	= 5; 
		// Keeps the 5-px line flush with the row bottom; a row 60 high puts it at y 55.
		this.line.rect.y 		= this.rect.height - this.line.rect.height;
		this.line.rect.width 	= this.rect.width;
		
		targetlabels = new List<TargetLabel>();
	}

	public override void Update()
	{
		this.line.Update ();
	}

	/// <summary>
	/// Only the line is drawn here.
	/// </summary>
	public override int Draw()
	{
		this.line.Draw ();
		
		return 0;
	}
	
	private void DestroyResource()
	{
		if(null!=this.targetlabels)
		{
			int len = this.targetlabels.Count;
			for (int i=0; i<len; i++)
			{
				UIObject.TryDestroy(this.targetlabels[i]);
			}			
		}
	}
	
	public override void OnPopOver()
	{
		DestroyResource();
	}
}

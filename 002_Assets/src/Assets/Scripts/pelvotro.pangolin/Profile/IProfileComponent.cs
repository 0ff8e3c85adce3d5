/*
 * Disposable profile part that loads from and saves into a UserProfileTO.
 */
using System;
using pelvotro.pangolin.model;

public interface IProfileComponent : IDisposable
{
	void PopulateFromTO(UserProfileTO userProfile);
	void PopulateToTO(UserProfileTO userProfile);
}
